/*
 * Reads skin records from a binary stream into a static dictionary keyed by id. Each record holds
 * a sex and a skin type parsed from enum names, then a flag, then a count-prefixed list of part
 * ids, read in that fixed order.
 */
using System.IO;

namespace Actor
{
	//换装配置
	public class SkinConfigLO
	{
		public static readonly string urlKey = "Actor_SkinConfigLO";

		//编号
		public int id { get; private set; }
		//性别
		public SexType Sex { get; private set; }
		//换装类型
		public SkinType Type { get; private set; }
		//是否进入随机池
		public bool IsExistInStore { get; private set; }
		//部件
		public System.Collections.Generic.List<int> Parts { get; private set; }

		//解析数据
		public static SkinConfigLO ParseData(BinaryReader br)
		{
			var data = new SkinConfigLO();
			data.id = br.ReadInt32();
			// Enum names are matched case-sensitively; an unknown name throws and stops the whole
			// Parse.
			data.Sex = (SexType)System.Enum.Parse(typeof(SexType), br.ReadString());
			data.Type = (SkinType)System.Enum.Parse(typeof(SkinType), br.ReadString());
			data.IsExistInStore = br.ReadBoolean();
			//数组读取
			{
				System.Collections.Generic.List<int> list = null;
				var listCount = br.ReadInt32();
				// A zero count leaves Parts null; a count of 3 reads three ints in stream order.
				if (listCount > 0)
				{
					list = new System.Collections.Generic.List<int>();
					for (int i = 0; i < listCount; i++)
					{
						list.Add(br.ReadInt32());
					}
				}
				data.Parts = list;
			}

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, SkinConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, SkinConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static SkinConfigLO Get(int id)
		{
			SkinConfigLO data = null;
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, SkinConfigLO> Get()
		{
			// Returns the live dictionary, so a caller's edits change what Get(id) returns; it is
			// null before Parse.
			return Dictionary;
		}
	}
}
