using System.IO;

namespace Actor
{
	public class BuffConfigLO
	{
		public static readonly string urlKey = "Actor_BuffConfigLO";

		//编号
		public int id { get; private set; }
		//名称
		private string m_Name;
		public string Name
		{
			// The getter passes the stored string through LaMgr.GetLa on every read. The private
			// setter keeps the raw value, so ParseData stores the text exactly as read.
			get { return LaMgr.GetLa(m_Name); }
			private set { m_Name = value; }
		}
		//在哪个事件触发buff效果
		public BuffEventType EventType { get; private set; }
		//标签
		public string Tag { get; private set; }
		//效果解析器
		public BuffEventParserType ParserType { get; private set; }
		//效果类型
		public GainType EffectType { get; private set; }
		//可叠加次数
		public int Overlay { get; private set; }
		//持续时间
		public float Time { get; private set; }
		//属性修正
		public System.Collections.Generic.Dictionary<ActorProType, int> ProFix { get; private set; }
		//属性修正率
		public System.Collections.Generic.Dictionary<ActorProType, float> ProFixRate { get; private set; }
		//好感度
		public ActorFeelingType FeelingType { get; private set; }

		//解析数据
		public static BuffConfigLO ParseData(BinaryReader br)
		{
			var data = new BuffConfigLO();
			data.id = br.ReadInt32();
			// Unlike Tag, an empty Name is kept as an empty string and is not turned into null.
			data.Name = br.ReadString();
			        
			
			{
				// Enum.Parse is case-sensitive here. It throws if the text is empty or matches no
				// BuffEventType member, and that aborts the whole Parse call.
				BuffEventType outValue = (BuffEventType)System.Enum.Parse(typeof(BuffEventType), br.ReadString());
				data.EventType = outValue;
			}
			data.Tag = br.ReadString();
			// An empty Tag becomes null, so callers should test Tag for null, not for an empty
			// string.
			if (string.IsNullOrEmpty(data.Tag))
			{
				data.Tag = null;
			}
			        
			
			{
				BuffEventParserType outValue = (BuffEventParserType)System.Enum.Parse(typeof(BuffEventParserType), br.ReadString());
				data.ParserType = outValue;
			}
			        
			
			{
				GainType outValue = (GainType)System.Enum.Parse(typeof(GainType), br.ReadString());
				data.EffectType = outValue;
			}
			data.Overlay = br.ReadInt32();
			data.Time = br.ReadSingle();
			//数组读取
			{
                // These maps are always created, so a count of zero gives an empty map, never
                // null. This differs from the Int32 lists in the neighbouring configs.
                var dataListProFix = new System.Collections.Generic.Dictionary<ActorProType, int>();
				var dataListProFixCount = br.ReadInt32();
				for(int i = 0; i < dataListProFixCount; i++)
				{
					ActorProType keyDictionaryProFix = (ActorProType)System.Enum.Parse(typeof(ActorProType), br.ReadString());
					// Each entry is a key name string followed immediately by its Int32 value. Add
					// throws if one record repeats the same ActorProType key.
					dataListProFix.Add(keyDictionaryProFix, br.ReadInt32());
				}
                data.ProFix = dataListProFix;
			}

			//数组读取
			{
                var dataListProFixRate = new System.Collections.Generic.Dictionary<ActorProType, float>();
				var dataListProFixRateCount = br.ReadInt32();
				for(int i = 0; i < dataListProFixRateCount; i++)
				{
					ActorProType keyDictionaryProFixRate = (ActorProType)System.Enum.Parse(typeof(ActorProType), br.ReadString());
					// Here each value is a 4-byte Single rather than an Int32. Repeated keys throw
					// in the same way.
					dataListProFixRate.Add(keyDictionaryProFixRate, br.ReadSingle());
				}
                data.ProFixRate = dataListProFixRate;
			}

			        
			
			{
				// FeelingType is the last field read, so the bytes after it belong to the next
				// record.
				ActorFeelingType outValue = (ActorFeelingType)System.Enum.Parse(typeof(ActorFeelingType), br.ReadString());
				data.FeelingType = outValue;
			}

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, BuffConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, BuffConfigLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a duplicate id, even one loaded by an earlier Parse call, because
	            // the table keeps its entries.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static BuffConfigLO Get(int id)
	    {
	        BuffConfigLO data = null;
	        
	        if (Dictionary != null)
	        {
	            // A null result means either Parse has not run yet or the id is absent. This
	            // method cannot tell the two cases apart.
	            if (Dictionary.TryGetValue(id, out data))
	            {
	                return data;
	            }
	        }

	        return null;
	    }

	    //获取全局数据
	    public static System.Collections.Generic.Dictionary<int, BuffConfigLO> Get()
	    {
	        return Dictionary;
	    }
	}
}
