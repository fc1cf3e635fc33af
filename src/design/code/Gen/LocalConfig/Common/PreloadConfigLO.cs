using System.IO;

namespace Common
{
	public class PreloadConfigLO
	{
		public static readonly string urlKey = "Common_PreloadConfigLO";

		//编号
		public int id { get; private set; }
		//类型
		public ResourceType Type { get; private set; }
		//文件夹
		public string Folder { get; private set; }
		//名称
		public string Name { get; private set; }

		//解析数据
		public static PreloadConfigLO ParseData(BinaryReader br)
		{
			var data = new PreloadConfigLO();
			data.id = br.ReadInt32();
			
			{
				// The type is stored as its enum name. An unknown name makes Enum.Parse throw, and
				// the rest of the load is skipped.
				ResourceType outValue = (ResourceType)System.Enum.Parse(typeof(ResourceType), br.ReadString());
				data.Type = outValue;
			}
			data.Folder = br.ReadString();
			// Folder and Name become null when empty, so either may be null on a loaded record.
			if (string.IsNullOrEmpty(data.Folder))
			{
				data.Folder = null;
			}
			data.Name = br.ReadString();
			if (string.IsNullOrEmpty(data.Name))
			{
				data.Name = null;
			}

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, PreloadConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, PreloadConfigLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a repeated id, including one added by an earlier Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static PreloadConfigLO Get(int id)
	    {
	        PreloadConfigLO data = null;
	        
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
	    public static System.Collections.Generic.Dictionary<int, PreloadConfigLO> Get()
	    {
	        // Returns the shared table itself, which is null until Parse has run.
	        return Dictionary;
	    }
	}
}
