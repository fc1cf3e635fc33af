/*
 * Reads name entries from a binary stream into a static dictionary keyed by id for lookup. Each
 * entry is an id, a name and a sex stored as an enum name.
 */
using System.IO;

namespace Actor
{
	//随机名字
	public class RandomNameLO
	{
		public static readonly string urlKey = "Actor_RandomNameLO";

		//编号
		public int id { get; private set; }
		//名字
		public string Name { get; private set; }
		//性别
		public SexType Sex { get; private set; }

		//解析数据
		public static RandomNameLO ParseData(BinaryReader br)
		{
			var data = new RandomNameLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			// An empty name is stored as null, so consumers get null rather than an empty string.
			if (string.IsNullOrEmpty(data.Name))
			{
				data.Name = null;
			}
			// Throws ArgumentException when the string is not a SexType member name.
			data.Sex = (SexType)System.Enum.Parse(typeof(SexType), br.ReadString());

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, RandomNameLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, RandomNameLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static RandomNameLO Get(int id)
		{
			RandomNameLO data = null;
			// Returns null both before any Parse and for an unknown id.
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, RandomNameLO> Get()
		{
			return Dictionary;
		}
	}
}
