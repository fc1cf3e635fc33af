/*
 * Reads recruit cost rows from a binary stream into a static dictionary keyed by resident index.
 * Each row is three ints.
 */
using System.IO;

namespace Actor
{
	//招募花费配置
	public class RecruitCostConfigLO
	{
		public static readonly string urlKey = "Actor_RecruitCostConfigLO";

		//第几个居民
		public int id { get; private set; }
		//接纳花费
		public int Cost { get; private set; }
		//刷新花费
		public int RefreshCost { get; private set; }

		//解析数据
		public static RecruitCostConfigLO ParseData(BinaryReader br)
		{
			var data = new RecruitCostConfigLO();
			data.id = br.ReadInt32();
			data.Cost = br.ReadInt32();
			data.RefreshCost = br.ReadInt32();

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, RecruitCostConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, RecruitCostConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				// A repeated index throws ArgumentException from Add.
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static RecruitCostConfigLO Get(int id)
		{
			// Lookup is exact: with rows for 1 to 5, Get(6) returns null rather than the last
			// row's cost, so callers must handle a missing index.
			RecruitCostConfigLO data = null;
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, RecruitCostConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
