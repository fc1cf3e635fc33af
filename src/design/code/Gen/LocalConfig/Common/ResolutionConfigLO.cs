using System.IO;

namespace Common
{
	public class ResolutionConfigLO
	{
		public static readonly string urlKey = "Common_ResolutionConfigLO";

		public int id { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }

		//解析数据
		public static ResolutionConfigLO ParseData(BinaryReader br)
		{
			var data = new ResolutionConfigLO();
			data.id = br.ReadInt32();
			// Width and Height are stored as read, with no range check, so zero or negative values
			// pass through.
			data.Width = br.ReadInt32();
			data.Height = br.ReadInt32();

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, ResolutionConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, ResolutionConfigLO>();
	        }

	        // With a count of 3, Parse consumes 4 + 3 × 12 = 40 bytes.
	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a duplicate id, including one kept from an earlier Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static ResolutionConfigLO Get(int id)
	    {
	        ResolutionConfigLO data = null;
	        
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
	    public static System.Collections.Generic.Dictionary<int, ResolutionConfigLO> Get()
	    {
	        return Dictionary;
	    }
	}
}
