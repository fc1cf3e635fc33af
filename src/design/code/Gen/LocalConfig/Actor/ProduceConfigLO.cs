/*
 * Reads production records from a binary config stream into a static dictionary keyed by id.
 * ParseData reads the fixed fields in order, parses Type from its enum name, and then reads a
 * count-prefixed list of rewards. RewardLo.ParseData consumes those reward bytes from the same
 * reader, so its layout decides where the next record starts. Parse appends records, and Get and
 * Get() read the shared dictionary.
 */
using System.IO;

namespace Actor
{
	//生产配置
	public class ProduceConfigLO
	{
		public static readonly string urlKey = "Actor_ProduceConfigLO";

		//编号
		public int id { get; private set; }
		//名称
		private string m_Name;
		public string Name
		{
			get { return LaMgr.GetLa(m_Name); }
			private set { m_Name = value; }
		}
		//生产类型
		public ProduceType Type { get; private set; }
		//品质
		public int Quality { get; private set; }
		//前置生产
		public int Parent { get; private set; }
		//解锁消耗研究点
		public int ResearchCost { get; private set; }
		//消耗物品
		public int NeedItem { get; private set; }
		//消耗物品数量
		public int NeedItemAmount { get; private set; }
		//产出物品
		public int ProduceItem { get; private set; }
		//生产时间
		public float Time { get; private set; }
		//冷却时间
		public float Cooldown { get; private set; }
		//完成奖励
		public System.Collections.Generic.List<jsonDataLo.RewardLo> Rewards { get; private set; }

		//解析数据
		public static ProduceConfigLO ParseData(BinaryReader br)
		{
			var data = new ProduceConfigLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			// Throws ArgumentException if the string is not a ProduceType member name.
			data.Type = (ProduceType)System.Enum.Parse(typeof(ProduceType), br.ReadString());
			data.Quality = br.ReadInt32();
			data.Parent = br.ReadInt32();
			data.ResearchCost = br.ReadInt32();
			data.NeedItem = br.ReadInt32();
			data.NeedItemAmount = br.ReadInt32();
			data.ProduceItem = br.ReadInt32();
			data.Time = br.ReadSingle();
			data.Cooldown = br.ReadSingle();
			//数组读取
			{
				System.Collections.Generic.List<jsonDataLo.RewardLo> list = null;
				var listCount = br.ReadInt32();
				// Zero rewards leaves Rewards null, not an empty list.
				if (listCount > 0)
				{
					list = new System.Collections.Generic.List<jsonDataLo.RewardLo>();
					for (int i = 0; i < listCount; i++)
					{
						list.Add(jsonDataLo.RewardLo.ParseData(br));
					}
				}
				data.Rewards = list;
			}

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, ProduceConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, ProduceConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				// Duplicate ids throw, so feeding the same stream to Parse twice fails on its
				// first record.
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static ProduceConfigLO Get(int id)
		{
			ProduceConfigLO data = null;
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, ProduceConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
