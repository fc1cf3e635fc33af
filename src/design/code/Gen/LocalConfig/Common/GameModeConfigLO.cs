using System.IO;

namespace Common
{
	public class GameModeConfigLO
	{
		public static readonly string urlKey = "Common_GameModeConfigLO";

		//编号
		public int id { get; private set; }
		//名称
		private string m_Name;
		public string Name
		{
			// The getter runs LaMgr.GetLa on each access, while m_Name keeps the raw string read
			// from the stream.
			get { return LaMgr.GetLa(m_Name); }
			private set { m_Name = value; }
		}
		//类型
		public GameModeType ModeType { get; private set; }
		//解锁条件
		public int PassCondition { get; private set; }
		//解锁条件可选参数
		public string UnlockCondition { get; private set; }
		//开局黄金
		public int BaseGold { get; private set; }
		//开局资料
		public int BaseResearch { get; private set; }
		//进攻奖励
		public int AidGold { get; private set; }
		//奖励比率
		public System.Collections.Generic.Dictionary<RewardType, float> RewardsRate { get; private set; }
		//根据岗位追加的消耗比， 例如每有一个角色处于该岗位工作， 消耗比x1.5给指定类型
		public System.Collections.Generic.Dictionary<ActorProType, float> ProConsumeRate { get; private set; }
		//开局幸福度
		public int BaseHappiness { get; private set; }
		//职场容量
		public int WorkSize { get; private set; }
		//支持摔倒恢复
		public bool FallDownRecover { get; private set; }
		//回家冥想时间
		public float RecoverAtHomeTime { get; private set; }
		//是否需要物品生成品质限制
		public bool ItemLevelLimit { get; private set; }
		//是否需要建筑解锁
		public bool BuildLimit { get; private set; }
		//解锁描述
		private string m_UnlockDesc;
		public string UnlockDesc
		{
			get { return LaMgr.GetLa(m_UnlockDesc); }
			private set { m_UnlockDesc = value; }
		}
		//广告时长系数
		public float AdFacotr { get; private set; }
		//再次登陆补偿时间
		public float BaseReloginRewardTime { get; private set; }
		//免费广告点
		public System.Collections.Generic.List<AdStageType> FreeAd { get; private set; }
		//玩法描述
		private string m_Desc;
		public string Desc
		{
			get { return LaMgr.GetLa(m_Desc); }
			private set { m_Desc = value; }
		}

		//解析数据
		public static GameModeConfigLO ParseData(BinaryReader br)
		{
			var data = new GameModeConfigLO();
			data.id = br.ReadInt32();
			// Name, UnlockDesc and Desc skip the empty-to-null step, unlike UnlockCondition.
			data.Name = br.ReadString();
			        
			
			{
				GameModeType outValue = (GameModeType)System.Enum.Parse(typeof(GameModeType), br.ReadString());
				data.ModeType = outValue;
			}
			// PassCondition is an Int32, and UnlockCondition, which follows it, is a string that
			// becomes null when empty.
			data.PassCondition = br.ReadInt32();
			data.UnlockCondition = br.ReadString();
			if (string.IsNullOrEmpty(data.UnlockCondition))
			{
				data.UnlockCondition = null;
			}
			data.BaseGold = br.ReadInt32();
			data.BaseResearch = br.ReadInt32();
			data.AidGold = br.ReadInt32();
			//数组读取
			{
                // Both maps are always created, so a count of zero gives an empty map, never null.
                var dataListRewardsRate = new System.Collections.Generic.Dictionary<RewardType, float>();
				var dataListRewardsRateCount = br.ReadInt32();
				for(int i = 0; i < dataListRewardsRateCount; i++)
				{
					RewardType keyDictionaryRewardsRate = (RewardType)System.Enum.Parse(typeof(RewardType), br.ReadString());
					// Each entry is a key name followed by a 4-byte Single. A repeated RewardType
					// key within one record makes Add throw.
					dataListRewardsRate.Add(keyDictionaryRewardsRate, br.ReadSingle());
				}
                data.RewardsRate = dataListRewardsRate;
			}

			//数组读取
			{
                var dataListProConsumeRate = new System.Collections.Generic.Dictionary<ActorProType, float>();
				var dataListProConsumeRateCount = br.ReadInt32();
				for(int i = 0; i < dataListProConsumeRateCount; i++)
				{
					// ParseData only stores these rates; it does not apply them. The same
					// duplicate-key rule holds.
					ActorProType keyDictionaryProConsumeRate = (ActorProType)System.Enum.Parse(typeof(ActorProType), br.ReadString());
					dataListProConsumeRate.Add(keyDictionaryProConsumeRate, br.ReadSingle());
				}
                data.ProConsumeRate = dataListProConsumeRate;
			}

			data.BaseHappiness = br.ReadInt32();
			data.WorkSize = br.ReadInt32();
			// FallDownRecover, ItemLevelLimit and BuildLimit are one byte each, and any nonzero
			// byte reads as true.
			data.FallDownRecover = br.ReadBoolean();
			// RecoverAtHomeTime sits between two Booleans. Reading it as an Int32 would consume
			// the same 4 bytes but give a different number.
			data.RecoverAtHomeTime = br.ReadSingle();
			data.ItemLevelLimit = br.ReadBoolean();
			data.BuildLimit = br.ReadBoolean();
			data.UnlockDesc = br.ReadString();
			// AdFacotr and BaseReloginRewardTime are Singles read back to back, 8 bytes in total.
			data.AdFacotr = br.ReadSingle();
			data.BaseReloginRewardTime = br.ReadSingle();
			//数组读取
			System.Collections.Generic.List<AdStageType> dataListFreeAd = null;
			var dataListFreeAdCount = br.ReadInt32();
			// Unlike the two maps, FreeAd is null when its count is zero or less.
			if (dataListFreeAdCount > 0)
			{
				dataListFreeAd = new System.Collections.Generic.List<AdStageType>();
				for(int i = 0; i < dataListFreeAdCount; i++)
				{
					AdStageType itemDataListFreeAd = (AdStageType)System.Enum.Parse(typeof(AdStageType), br.ReadString());
					dataListFreeAd.Add(itemDataListFreeAd);
				}
			}
			data.FreeAd = dataListFreeAd;
			// Desc is the last field, so the bytes after it belong to the next record.
			data.Desc = br.ReadString();

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, GameModeConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, GameModeConfigLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a duplicate id, including one already in the table from an earlier
	            // Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static GameModeConfigLO Get(int id)
	    {
	        GameModeConfigLO data = null;
	        
	        if (Dictionary != null)
	        {
	            // Returns null both before Parse has run and when the id is absent.
	            if (Dictionary.TryGetValue(id, out data))
	            {
	                return data;
	            }
	        }

	        return null;
	    }

	    //获取全局数据
	    public static System.Collections.Generic.Dictionary<int, GameModeConfigLO> Get()
	    {
	        return Dictionary;
	    }
	}
}
