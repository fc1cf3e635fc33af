using System.IO;

namespace Actor
{
	public class CustomActorLO
	{
		public static readonly string urlKey = "Actor_CustomActorLO";

		//编号
		public int id { get; private set; }
		//昵称
		public string Name { get; private set; }
		//人物描述
		public string Nice { get; private set; }
		//性别
		public SexType Sex { get; private set; }
		//角色外观
		public string Style { get; private set; }
		//初始金币
		public long Gold { get; private set; }
		//初始资料
		public long Materials { get; private set; }
		//初始属性
		public string BasePro { get; private set; }
		//增长属性
		public string GrowPro { get; private set; }
		//初始穿戴
		public System.Collections.Generic.List<int> Equips { get; private set; }
		//初始轶事
		public System.Collections.Generic.List<int> Natures { get; private set; }
		//初始技能
		public System.Collections.Generic.List<int> Skills { get; private set; }

		//解析数据
		public static CustomActorLO ParseData(BinaryReader br)
		{
			var data = new CustomActorLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			// Every string field in this record goes through the same step. Name, Nice, Style,
			// BasePro and GrowPro are null when the stream held a zero-length string.
			if (string.IsNullOrEmpty(data.Name))
			{
				data.Name = null;
			}
			data.Nice = br.ReadString();
			if (string.IsNullOrEmpty(data.Nice))
			{
				data.Nice = null;
			}
			        
			
			{
				// The SexType name must match a member exactly. Otherwise Enum.Parse throws, and
				// no later records are loaded.
				SexType outValue = (SexType)System.Enum.Parse(typeof(SexType), br.ReadString());
				data.Sex = outValue;
			}
			data.Style = br.ReadString();
			if (string.IsNullOrEmpty(data.Style))
			{
				data.Style = null;
			}
			// Gold and Materials are 8-byte Int64 values, unlike the 4-byte Int32 fields elsewhere
			// in the record.
			data.Gold = br.ReadInt64();
			data.Materials = br.ReadInt64();
			// BasePro and GrowPro stay raw strings. ParseData does not split or interpret them.
			data.BasePro = br.ReadString();
			if (string.IsNullOrEmpty(data.BasePro))
			{
				data.BasePro = null;
			}
			data.GrowPro = br.ReadString();
			if (string.IsNullOrEmpty(data.GrowPro))
			{
				data.GrowPro = null;
			}
			//数组读取
			System.Collections.Generic.List<int> dataListEquips = null;
			var dataListEquipsCount = br.ReadInt32();
			// A count of zero or less leaves Equips null. Natures and Skills follow the same rule,
			// so a preset that lists nothing has null there, not an empty list.
			if (dataListEquipsCount > 0)
			{
				dataListEquips = new System.Collections.Generic.List<int>();
				for(int i = 0; i < dataListEquipsCount; i++)
				{
					dataListEquips.Add(br.ReadInt32());
				}
			}
			data.Equips = dataListEquips;
			//数组读取
			System.Collections.Generic.List<int> dataListNatures = null;
			var dataListNaturesCount = br.ReadInt32();
			if (dataListNaturesCount > 0)
			{
				dataListNatures = new System.Collections.Generic.List<int>();
				for(int i = 0; i < dataListNaturesCount; i++)
				{
					dataListNatures.Add(br.ReadInt32());
				}
			}
			data.Natures = dataListNatures;
			//数组读取
			System.Collections.Generic.List<int> dataListSkills = null;
			var dataListSkillsCount = br.ReadInt32();
			if (dataListSkillsCount > 0)
			{
				dataListSkills = new System.Collections.Generic.List<int>();
				for(int i = 0; i < dataListSkillsCount; i++)
				{
					dataListSkills.Add(br.ReadInt32());
				}
			}
			// Skills is the final field, so the reader now sits at the start of the next record.
			data.Skills = dataListSkills;

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, CustomActorLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, CustomActorLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a repeated id, including one left in the shared table by an
	            // earlier Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static CustomActorLO Get(int id)
	    {
	        CustomActorLO data = null;
	        
	        if (Dictionary != null)
	        {
	            // Returns null both before Parse has run and for an id that is not present.
	            if (Dictionary.TryGetValue(id, out data))
	            {
	                return data;
	            }
	        }

	        return null;
	    }

	    //获取全局数据
	    public static System.Collections.Generic.Dictionary<int, CustomActorLO> Get()
	    {
	        // Hands out the shared table itself, not a copy, and returns null until Parse has run.
	        return Dictionary;
	    }
	}
}
