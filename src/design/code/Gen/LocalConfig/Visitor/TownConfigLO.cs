/*
 * Reads town records from a binary stream into a static dictionary keyed by id. Each record is a
 * long fixed sequence: strings, scalar counts and levels, and a direction parsed from its enum
 * name. Four count-prefixed lists and a trailing map name follow. Nothing marks where one field
 * ends, so one extra or missing value shifts every later read, including the following records.
 * The field order here must therefore stay in step with the stream.
 */
using System.IO;

namespace Visitor
{
	//城镇配置
	public class TownConfigLO
	{
		public static readonly string urlKey = "Visitor_TownConfigLO";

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
		//图片
		public string Texture { get; private set; }
		//等级
		public int Level { get; private set; }
		//前置城镇
		public int NeedTown { get; private set; }
		//方向
		public TownDirType Direction { get; private set; }
		//首次通关后酒馆接待
		public bool IsFirst { get; private set; }
		//路程
		public float Distance { get; private set; }
		//事件数
		public int EventAmount { get; private set; }
		//每次敌人数
		public int EnemyAmount { get; private set; }
		//敌人等级
		public int EnemyLevel { get; private set; }
		//首领数
		public int BossAmount { get; private set; }
		//宝箱数
		public int BoxAmount { get; private set; }
		//宝箱奖励
		public int BoxReward { get; private set; }
		//宝箱模板
		public System.Collections.Generic.List<int> BoxTemplates { get; private set; }
		//敌人模板
		public System.Collections.Generic.List<int> EnemyTemplates { get; private set; }
		//首领模板
		public System.Collections.Generic.List<int> BossTemplates { get; private set; }
		//通关奖励
		public System.Collections.Generic.List<jsonDataLo.RewardLo> PassReward { get; private set; }
		//战斗地图
		public string Map { get; private set; }

		//解析数据
		public static TownConfigLO ParseData(BinaryReader br)
		{
			var data = new TownConfigLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			data.Desc = br.ReadString();
			data.Texture = br.ReadString();
			// Texture and Map are nulled when empty, while Name and Desc are kept as read.
			if (string.IsNullOrEmpty(data.Texture))
			{
				data.Texture = null;
			}
			data.Level = br.ReadInt32();
			data.NeedTown = br.ReadInt32();
			// Throws ArgumentException if the string is not a TownDirType member name.
			data.Direction = (TownDirType)System.Enum.Parse(typeof(TownDirType), br.ReadString());
			data.IsFirst = br.ReadBoolean();
			data.Distance = br.ReadSingle();
			data.EventAmount = br.ReadInt32();
			data.EnemyAmount = br.ReadInt32();
			data.EnemyLevel = br.ReadInt32();
			data.BossAmount = br.ReadInt32();
			data.BoxAmount = br.ReadInt32();
			data.BoxReward = br.ReadInt32();
			//数组读取
			{
				System.Collections.Generic.List<int> list = null;
				var listCount = br.ReadInt32();
				// Each int list is a count followed by that many ints: count 0 leaves the list
				// null, and count 2 reads two ints.
				if (listCount > 0)
				{
					list = new System.Collections.Generic.List<int>();
					for (int i = 0; i < listCount; i++)
					{
						list.Add(br.ReadInt32());
					}
				}
				data.BoxTemplates = list;
			}
			//数组读取
			{
				System.Collections.Generic.List<int> list = null;
				var listCount = br.ReadInt32();
				if (listCount > 0)
				{
					list = new System.Collections.Generic.List<int>();
					for (int i = 0; i < listCount; i++)
					{
						list.Add(br.ReadInt32());
					}
				}
				data.EnemyTemplates = list;
			}
			//数组读取
			{
				System.Collections.Generic.List<int> list = null;
				var listCount = br.ReadInt32();
				if (listCount > 0)
				{
					list = new System.Collections.Generic.List<int>();
					for (int i = 0; i < listCount; i++)
					{
						list.Add(br.ReadInt32());
					}
				}
				data.BossTemplates = list;
			}
			//数组读取
			{
				// Reward entries are read by RewardLo.ParseData from the same reader, so their
				// size comes from that parser, not from a stored length.
				System.Collections.Generic.List<jsonDataLo.RewardLo> list = null;
				var listCount = br.ReadInt32();
				if (listCount > 0)
				{
					list = new System.Collections.Generic.List<jsonDataLo.RewardLo>();
					for (int i = 0; i < listCount; i++)
					{
						list.Add(jsonDataLo.RewardLo.ParseData(br));
					}
				}
				data.PassReward = list;
			}
			// Map is read after all four lists, so a wrong list count misplaces it.
			data.Map = br.ReadString();
			if (string.IsNullOrEmpty(data.Map))
			{
				data.Map = null;
			}

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<int, TownConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			// Created only on the first Parse; later calls extend the same dictionary.
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<int, TownConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				// A repeated id throws from Add and leaves the remaining records unread.
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static TownConfigLO Get(int id)
		{
			TownConfigLO data = null;
			// Null before any Parse and for an unknown id.
			if (Dictionary != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<int, TownConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
