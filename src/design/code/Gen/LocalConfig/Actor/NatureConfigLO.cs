/*
 * Reads nature records from a binary config stream into a static dictionary keyed by id. Each
 * record mixes raw values, enum members stored as their name strings, and two count-prefixed maps
 * from enum name to float. All of these are read in one fixed order that must match the stream.
 * Parse appends to the existing dictionary, and Get returns null when nothing is loaded or the id
 * is absent.
 */
using System.IO;

namespace Actor
{
	//个性配置
	public class NatureConfigLO
	{
		public static readonly string urlKey = "Actor_NatureConfigLO";

		//编号
		public int id { get; private set; }
		//名称
		private string m_Name;
		public string Name
		{
			get { return LaMgr.GetLa(m_Name); }
			private set { m_Name = value; }
		}
		//描述
		private string m_Desc;
		public string Desc
		{
			get { return LaMgr.GetLa(m_Desc); }
			private set { m_Desc = value; }
		}
		//随机池标签
		public string Tag { get; private set; }
		//是否进入随机池
		public bool IsPools { get; private set; }
		//效果类型
		public GainType EffectType { get; private set; }
		//特殊标记
		public NatureFlagType Flag { get; private set; }
		//修正类型
		public NatureFixType Type { get; private set; }
		//想法触发器
		public int IdeaParser { get; private set; }
		//想法条件修正值
		public int Value { get; private set; }
		//想法触发几率
		public float Rate { get; private set; }
		//想法优先级
		public int Priority { get; private set; }
		//属性修正
		public System.Collections.Generic.Dictionary<ActorProType, float> FixPro { get; private set; }
		//奖励修正率
		public System.Collections.Generic.Dictionary<RewardType, float> FixReward { get; private set; }

		//解析数据
		public static NatureConfigLO ParseData(BinaryReader br)
		{
			var data = new NatureConfigLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			data.Desc = br.ReadString();
			data.Tag = br.ReadString();
			// Only Tag is nulled when empty; Name and Desc keep empty strings and go through
			// LaMgr.GetLa on read.
			if (string.IsNullOrEmpty(data.Tag))
			{
				data.Tag = null;
			}
			data.IsPools = br.ReadBoolean();
			// Enum.Parse matches the member name case-sensitively and throws ArgumentException on
			// an unknown name, which aborts the rest of the stream.
			data.EffectType = (GainType)System.Enum.Parse(typeof(GainType), br.ReadString());
			data.Flag = (NatureFlagType)System.Enum.Parse(typeof(NatureFlagType), br.ReadString());
			data.Type = (NatureFixType)System.Enum.Parse(typeof(NatureFixType), br.ReadString());
			data.IdeaParser = br.ReadInt32();
			data.Value = br.ReadInt32();
			data.Rate = br.ReadSingle();
			data.Priority = br.ReadInt32();
			//字典读取
			{
				// Both maps are always created, so a zero count gives an empty map, never null,
				// unlike the list fields of the other configs.
				var dic = new System.Collections.Generic.Dictionary<ActorProType, float>();
				var dicCount = br.ReadInt32();
				for (int i = 0; i < dicCount; i++)
				{
					ActorProType key = (ActorProType)System.Enum.Parse(typeof(ActorProType), br.ReadString());
					// Each entry is a name string followed by a float; a key repeated within one
					// record throws from Add.
					dic.Add(key, br.ReadSingle());
				}
				data.FixPro = dic;
			}
			//字典读取
			{
				var dic = new System.Collections.Generic.Dictionary<RewardType, float>();
				var dicCount = br.ReadInt32();
				for (int i = 0; i < dicCount; i++)
				{
					RewardType key = (RewardType)System.Enum.Parse(typeof(RewardType), br.ReadString());
					dic.Add(key, br.ReadSingle());
				}
				data.FixReward = dic;
			}

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, NatureConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, NatureConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				// A duplicate id throws here and leaves later records unread.
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static NatureConfigLO Get(int id)
		{
			NatureConfigLO data = null;
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, NatureConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
