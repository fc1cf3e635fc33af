using System.IO;

namespace Actor
{
	public class ActorPropertyConfigLO
	{
		public static readonly string urlKey = "Actor_ActorPropertyConfigLO";

		//编号
		public int id { get; private set; }
		//取值范围
		public System.Collections.Generic.List<int> Ranges { get; private set; }
		//事件产出率区间
		public System.Collections.Generic.List<int> ProduceRanges { get; private set; }
		//事件效果区间
		public System.Collections.Generic.List<int> ResearchRanges { get; private set; }

		//解析数据
		public static ActorPropertyConfigLO ParseData(BinaryReader br)
		{
			var data = new ActorPropertyConfigLO();
			// Records vary in size. With list counts 2, 0 and 3, a record spans 4 + (4+8) + (4) +
			// (4+12) = 36 bytes.
			data.id = br.ReadInt32();
			//数组读取
			System.Collections.Generic.List<int> dataListRanges = null;
			var dataListRangesCount = br.ReadInt32();
			// A count of zero or less leaves the list null rather than empty, so callers must
			// null-check Ranges. A negative count also reads no items.
			if (dataListRangesCount > 0)
			{
				dataListRanges = new System.Collections.Generic.List<int>();
				for(int i = 0; i < dataListRangesCount; i++)
				{
					dataListRanges.Add(br.ReadInt32());
				}
			}
			data.Ranges = dataListRanges;
			//数组读取
			System.Collections.Generic.List<int> dataListProduceRanges = null;
			// ProduceRanges uses the same rule: it is null when its count is zero or less.
			var dataListProduceRangesCount = br.ReadInt32();
			if (dataListProduceRangesCount > 0)
			{
				dataListProduceRanges = new System.Collections.Generic.List<int>();
				for(int i = 0; i < dataListProduceRangesCount; i++)
				{
					dataListProduceRanges.Add(br.ReadInt32());
				}
			}
			data.ProduceRanges = dataListProduceRanges;
			//数组读取
			System.Collections.Generic.List<int> dataListResearchRanges = null;
			// ResearchRanges also follows the null-when-empty rule. It is the last field, so the
			// next byte starts the following record.
			var dataListResearchRangesCount = br.ReadInt32();
			if (dataListResearchRangesCount > 0)
			{
				dataListResearchRanges = new System.Collections.Generic.List<int>();
				for(int i = 0; i < dataListResearchRangesCount; i++)
				{
					dataListResearchRanges.Add(br.ReadInt32());
				}
			}
			data.ResearchRanges = dataListResearchRanges;

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, ActorPropertyConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, ActorPropertyConfigLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a duplicate id, and this also applies across repeated Parse calls
	            // because entries build up in the shared table.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static ActorPropertyConfigLO Get(int id)
	    {
	        ActorPropertyConfigLO data = null;
	        
	        if (Dictionary != null)
	        {
	            if (Dictionary.TryGetValue(id, out data))
	            {
	                return data;
	            }
	        }

	        return null;
	    }

	    //获取全局数据
	    public static System.Collections.Generic.Dictionary<int, ActorPropertyConfigLO> Get()
	    {
	        // Returns the shared table itself, so any change made through it shows in later
	        // Get(id) calls. It is null until the first Parse.
	        return Dictionary;
	    }
	}
}
