using System.IO;

namespace Common
{
	public class GameSettingLO
	{
		public static readonly string urlKey = "Common_GameSettingLO";

		//编号
		public string id { get; private set; }
		//内容
		public string Content { get; private set; }

		//解析数据
		public static GameSettingLO ParseData(BinaryReader br)
		{
			var data = new GameSettingLO();
			data.id = br.ReadString();
			// An empty id becomes null, and Dictionary.Add in Parse throws ArgumentNullException
			// for a null key.
			if (string.IsNullOrEmpty(data.id))
			{
				data.id = null;
			}
			data.Content = br.ReadString();
			if (string.IsNullOrEmpty(data.Content))
			{
				data.Content = null;
			}

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<string, GameSettingLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<string, GameSettingLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a duplicate id, including one kept from an earlier Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static GameSettingLO Get(string id)
	    {
	        GameSettingLO data = null;
	        
	        if (Dictionary != null)
	        {
	            // TryGetValue throws ArgumentNullException for a null id, so callers must pass a
	            // non-null key.
	            if (Dictionary.TryGetValue(id, out data))
	            {
	                return data;
	            }
	        }

	        return null;
	    }

	    //获取全局数据
	    public static System.Collections.Generic.Dictionary<string, GameSettingLO> Get()
	    {
	        return Dictionary;
	    }
	}
}
