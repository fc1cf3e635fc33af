using System.IO;

namespace Actor
{
	public class IdeaConfigLO
	{
		public static readonly string urlKey = "Actor_IdeaConfigLO";

		//编号
		public string id { get; private set; }
		//可使用行为
		public System.Collections.Generic.List<BehaviourType> Behaviours { get; private set; }
		//思考展示物品类型
		public ItemType ItemType { get; private set; }
		//文字说明
		private string m_Desc;
		public string Desc
		{
			// Each read of Desc passes the stored raw text through LaMgr.GetLa. The setter stores
			// the text unchanged.
			get { return LaMgr.GetLa(m_Desc); }
			private set { m_Desc = value; }
		}
		//可触发的感受氛围
		public System.Collections.Generic.List<string> TriggerFeel { get; private set; }
		//触发时候的氛围类型
		public ActorFeelingType TriggerFeelingType { get; private set; }
		//触发的CD
		public float TriggerFeelCD { get; private set; }
		//好感表现
		public System.Collections.Generic.List<string> FeelGood { get; private set; }
		//触发时候的氛围类型(好感表现)
		public ActorFeelingType GoodFeelingType { get; private set; }
		//表现的CD
		public float FeelGoodCD { get; private set; }
		//反感的表现
		public System.Collections.Generic.List<string> FeelBad { get; private set; }
		//触发时候的氛围类型(反感表现)
		public ActorFeelingType BadFeelingType { get; private set; }
		//表现的CD
		public float FeelBadCD { get; private set; }

		//解析数据
		public static IdeaConfigLO ParseData(BinaryReader br)
		{
			var data = new IdeaConfigLO();
			data.id = br.ReadString();
			// An empty id becomes null, and Dictionary.Add in Parse throws ArgumentNullException
			// for a null key, so every record needs a non-empty id.
			if (string.IsNullOrEmpty(data.id))
			{
				data.id = null;
			}
			//数组读取
			System.Collections.Generic.List<BehaviourType> dataListBehaviours = null;
			var dataListBehavioursCount = br.ReadInt32();
			// A count of zero or less leaves Behaviours null rather than an empty list.
			if (dataListBehavioursCount > 0)
			{
				dataListBehaviours = new System.Collections.Generic.List<BehaviourType>();
				for(int i = 0; i < dataListBehavioursCount; i++)
				{
					// Each item is its own length-prefixed name string. An unknown BehaviourType
					// name throws and stops the load.
					BehaviourType itemDataListBehaviours = (BehaviourType)System.Enum.Parse(typeof(BehaviourType), br.ReadString());
					dataListBehaviours.Add(itemDataListBehaviours);
				}
			}
			data.Behaviours = dataListBehaviours;
			        
			
			{
				ItemType outValue = (ItemType)System.Enum.Parse(typeof(ItemType), br.ReadString());
				data.ItemType = outValue;
			}
			// Desc skips the empty-to-null step, so an empty value stays empty in m_Desc.
			data.Desc = br.ReadString();
			//数组读取
			System.Collections.Generic.List<string> dataListTriggerFeel = null;
			// TriggerFeel, FeelGood and FeelBad each have the same layout: a count, then strings,
			// then an ActorFeelingType name, then a Single cooldown. The read order is therefore
			// list, enum, float, three times over.
			var dataListTriggerFeelCount = br.ReadInt32();
			if (dataListTriggerFeelCount > 0)
			{
				dataListTriggerFeel = new System.Collections.Generic.List<string>();
				for(int i = 0; i < dataListTriggerFeelCount; i++)
				{
					// List items are stored as read. Unlike the id, empty items are kept and not
					// turned into null.
					dataListTriggerFeel.Add(br.ReadString());
				}
			}
			data.TriggerFeel = dataListTriggerFeel;
			        
			
			{
				ActorFeelingType outValue = (ActorFeelingType)System.Enum.Parse(typeof(ActorFeelingType), br.ReadString());
				data.TriggerFeelingType = outValue;
			}
			// Each cooldown is a 4-byte Single read right after its feeling type. Swapping these
			// two reads would try to parse float bytes as a string.
			data.TriggerFeelCD = br.ReadSingle();
			//数组读取
			System.Collections.Generic.List<string> dataListFeelGood = null;
			var dataListFeelGoodCount = br.ReadInt32();
			if (dataListFeelGoodCount > 0)
			{
				dataListFeelGood = new System.Collections.Generic.List<string>();
				for(int i = 0; i < dataListFeelGoodCount; i++)
				{
					dataListFeelGood.Add(br.ReadString());
				}
			}
			// FeelGood is null when its count is zero or less, and the same applies to FeelBad
			// below.
			data.FeelGood = dataListFeelGood;
			        
			
			{
				ActorFeelingType outValue = (ActorFeelingType)System.Enum.Parse(typeof(ActorFeelingType), br.ReadString());
				data.GoodFeelingType = outValue;
			}
			data.FeelGoodCD = br.ReadSingle();
			//数组读取
			System.Collections.Generic.List<string> dataListFeelBad = null;
			var dataListFeelBadCount = br.ReadInt32();
			if (dataListFeelBadCount > 0)
			{
				dataListFeelBad = new System.Collections.Generic.List<string>();
				for(int i = 0; i < dataListFeelBadCount; i++)
				{
					dataListFeelBad.Add(br.ReadString());
				}
			}
			data.FeelBad = dataListFeelBad;
			        
			
			{
				ActorFeelingType outValue = (ActorFeelingType)System.Enum.Parse(typeof(ActorFeelingType), br.ReadString());
				data.BadFeelingType = outValue;
			}
			data.FeelBadCD = br.ReadSingle();

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<string, IdeaConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<string, IdeaConfigLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a null id and on a duplicate id, including one kept from an
	            // earlier Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static IdeaConfigLO Get(string id)
	    {
	        IdeaConfigLO data = null;
	        
	        if (Dictionary != null)
	        {
	            // TryGetValue throws ArgumentNullException when id is null, so callers must not
	            // pass null. A missing key returns null.
	            if (Dictionary.TryGetValue(id, out data))
	            {
	                return data;
	            }
	        }

	        return null;
	    }

	    //获取全局数据
	    public static System.Collections.Generic.Dictionary<string, IdeaConfigLO> Get()
	    {
	        // Returns the live table, which is null until Parse has run.
	        return Dictionary;
	    }
	}
}
