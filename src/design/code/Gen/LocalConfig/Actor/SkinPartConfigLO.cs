/*
 * Reads skin part records from a binary stream into a static dictionary keyed by id. Each record
 * is an id, a part type read from its enum name, and a prefab name.
 */
using System.IO;

namespace Actor
{
	//换装部件配置
	public class SkinPartConfigLO
	{
		public static readonly string urlKey = "Actor_SkinPartConfigLO";

		//编号
		public int id { get; private set; }
		//部件类型
		public SkinPartType Type { get; private set; }
		//部件资源
		public string Prefab { get; private set; }

		//解析数据
		public static SkinPartConfigLO ParseData(BinaryReader br)
		{
			var data = new SkinPartConfigLO();
			data.id = br.ReadInt32();
			// Throws ArgumentException for a name that is not a SkinPartType member.
			data.Type = (SkinPartType)System.Enum.Parse(typeof(SkinPartType), br.ReadString());
			data.Prefab = br.ReadString();
			// An empty prefab becomes null, so consumers can test for a missing resource with a
			// null check.
			if (string.IsNullOrEmpty(data.Prefab))
			{
				data.Prefab = null;
			}

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, SkinPartConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, SkinPartConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				// Repeated ids throw, so records must be unique across every Parse call.
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static SkinPartConfigLO Get(int id)
		{
			SkinPartConfigLO data = null;
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, SkinPartConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
