/*
 * Loads monster template records from a binary config stream into a shared static dictionary keyed
 * by id, and serves lookups from it. ParseData reads one record in a fixed field order that must
 * match the stream's layout exactly. Parse reads a count and then that many records, adding them
 * to any dictionary already filled.
 */
using System.IO;

namespace Actor
{
	//怪物模板配置
	public class MonsterTemplateConfigLO
	{
		public static readonly string urlKey = "Actor_MonsterTemplateConfigLO";

		//编号
		public int id { get; private set; }
		//名称
		private string m_Name;
		public string Name
		{
			// The raw read string is stored and passed through LaMgr.GetLa on every read; an empty
			// name is kept, unlike SkinPath.
			get { return LaMgr.GetLa(m_Name); }
			private set { m_Name = value; }
		}
		//外观
		public string SkinPath { get; private set; }
		//外观是否翻转
		public bool IsReverse { get; private set; }
		//攻击范围
		public float AtkRange { get; private set; }
		//个性
		public System.Collections.Generic.List<int> Natures { get; private set; }

		//解析数据
		public static MonsterTemplateConfigLO ParseData(BinaryReader br)
		{
			var data = new MonsterTemplateConfigLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			data.SkinPath = br.ReadString();
			if (string.IsNullOrEmpty(data.SkinPath))
			{
				data.SkinPath = null;
			}
			data.IsReverse = br.ReadBoolean();
			data.AtkRange = br.ReadSingle();
			//数组读取
			{
				System.Collections.Generic.List<int> list = null;
				var listCount = br.ReadInt32();
				// A count of zero leaves Natures null rather than an empty list, so callers must
				// null-check.
				if (listCount > 0)
				{
					list = new System.Collections.Generic.List<int>();
					for (int i = 0; i < listCount; i++)
					{
						list.Add(br.ReadInt32());
					}
				}
				data.Natures = list;
			}

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, MonsterTemplateConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, MonsterTemplateConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				// A repeated id, whether within one stream or across Parse calls, makes
				// Dictionary.Add throw ArgumentException.
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static MonsterTemplateConfigLO Get(int id)
		{
			MonsterTemplateConfigLO data = null;
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, MonsterTemplateConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
