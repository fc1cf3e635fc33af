using System.IO;

namespace Actor
{
	public class ModelSettingLO
	{
		public static readonly string urlKey = "Actor_ModelSettingLO";

		//编号
		public int id { get; private set; }
		//配置标识
		public string Name { get; private set; }
		//性别
		public SexType Sex { get; private set; }
		//主体颜色
		public string Color { get; private set; }
		//服装
		public int Coat { get; private set; }
		//眼部
		public int Eyes { get; private set; }
		//眉部
		public int Brow { get; private set; }
		//嘴部
		public int Mouth { get; private set; }
		//发型
		public int Hair { get; private set; }
		//发饰
		public int Headwear { get; private set; }
		//武器
		public int Weapon { get; private set; }

		//解析数据
		public static ModelSettingLO ParseData(BinaryReader br)
		{
			var data = new ModelSettingLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			// Name and Color become null when the stream holds an empty string.
			if (string.IsNullOrEmpty(data.Name))
			{
				data.Name = null;
			}
			        
			
			{
				// The SexType name must match a member exactly, or Enum.Parse throws and loading
				// stops.
				SexType outValue = (SexType)System.Enum.Parse(typeof(SexType), br.ReadString());
				data.Sex = outValue;
			}
			// Color is kept as text; ParseData does not convert it.
			data.Color = br.ReadString();
			if (string.IsNullOrEmpty(data.Color))
			{
				data.Color = null;
			}
			// The seven part fields take 28 bytes, read in the order Coat, Eyes, Brow, Mouth,
			// Hair, Headwear, Weapon. All of them are Int32, so reordering these reads would swap
			// values without any error.
			data.Coat = br.ReadInt32();
			data.Eyes = br.ReadInt32();
			data.Brow = br.ReadInt32();
			data.Mouth = br.ReadInt32();
			data.Hair = br.ReadInt32();
			data.Headwear = br.ReadInt32();
			data.Weapon = br.ReadInt32();

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, ModelSettingLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, ModelSettingLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a repeated id, including one loaded by an earlier Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static ModelSettingLO Get(int id)
	    {
	        ModelSettingLO data = null;
	        
	        if (Dictionary != null)
	        {
	            if (Dictionary.TryGetValue(id, out data))
	            {
	                return data;
	            }
	        }

	        return null;
	    }

	    //获取全局数据
	    public static System.Collections.Generic.Dictionary<int, ModelSettingLO> Get()
	    {
	        return Dictionary;
	    }
	}
}
