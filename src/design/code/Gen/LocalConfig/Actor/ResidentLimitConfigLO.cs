/*
 * Reads resident limit rows from a binary stream into a static dictionary keyed by the opened map
 * tile count. Each row is that count and its limit.
 */
using System.IO;

namespace Actor
{
	//居民上限配置
	public class ResidentLimitConfigLO
	{
		public static readonly string urlKey = "Actor_ResidentLimitConfigLO";

		//已开放的地图块数
		public int id { get; private set; }
		//居民上限
		public int Limit { get; private set; }

		//解析数据
		public static ResidentLimitConfigLO ParseData(BinaryReader br)
		{
			var data = new ResidentLimitConfigLO();
			data.id = br.ReadInt32();
			data.Limit = br.ReadInt32();

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, ResidentLimitConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			// The dictionary is created once and reused, so later Parse calls add to it.
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, ResidentLimitConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static ResidentLimitConfigLO Get(int id)
		{
			// Only exact counts match: if rows exist for 1 and 3, Get(2) returns null instead of
			// the limit for 1.
			ResidentLimitConfigLO data = null;
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, ResidentLimitConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
