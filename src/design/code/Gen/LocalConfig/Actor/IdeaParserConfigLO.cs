using System.IO;

namespace Actor
{
	public class IdeaParserConfigLO
	{
		public static readonly string urlKey = "Actor_IdeaParserConfigLO";

		//编号
		public int id { get; private set; }
		//类型
		public ActorProType ProType { get; private set; }
		//表达式
		public string Expression { get; private set; }
		//数值
		public int Value { get; private set; }
		//比率
		public float Rate { get; private set; }
		//优先级
		public int Priority { get; private set; }
		//想法
		public string Idea { get; private set; }
		//限定角色状态
		public System.Collections.Generic.List<IdeaStateType> State { get; private set; }
		//强制覆盖
		public bool IsForce { get; private set; }
		//是否可中断当前想法
		public bool CanBreak { get; private set; }
		//缺省想法
		public bool IsDefault { get; private set; }

		//解析数据
		public static IdeaParserConfigLO ParseData(BinaryReader br)
		{
			var data = new IdeaParserConfigLO();
			data.id = br.ReadInt32();
			        
			
			{
				// An unknown ActorProType name makes Enum.Parse throw, which stops the whole Parse
				// call.
				ActorProType outValue = (ActorProType)System.Enum.Parse(typeof(ActorProType), br.ReadString());
				data.ProType = outValue;
			}
			// Expression and Idea become null when empty. ParseData stores Expression as text and
			// does not evaluate it.
			data.Expression = br.ReadString();
			if (string.IsNullOrEmpty(data.Expression))
			{
				data.Expression = null;
			}
			data.Value = br.ReadInt32();
			// Rate is a 4-byte Single read between the Int32 fields Value and Priority. Reordering
			// any of these reads shifts every later byte.
			data.Rate = br.ReadSingle();
			data.Priority = br.ReadInt32();
			data.Idea = br.ReadString();
			if (string.IsNullOrEmpty(data.Idea))
			{
				data.Idea = null;
			}
			//数组读取
			System.Collections.Generic.List<IdeaStateType> dataListState = null;
			var dataListStateCount = br.ReadInt32();
			// A count of zero or less leaves State null, not an empty list.
			if (dataListStateCount > 0)
			{
				dataListState = new System.Collections.Generic.List<IdeaStateType>();
				for(int i = 0; i < dataListStateCount; i++)
				{
					IdeaStateType itemDataListState = (IdeaStateType)System.Enum.Parse(typeof(IdeaStateType), br.ReadString());
					dataListState.Add(itemDataListState);
				}
			}
			data.State = dataListState;
			// Each flag takes one byte, and ReadBoolean treats any nonzero byte as true.
			data.IsForce = br.ReadBoolean();
			data.CanBreak = br.ReadBoolean();
			data.IsDefault = br.ReadBoolean();

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, IdeaParserConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, IdeaParserConfigLO>();
	        }

	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // Add throws on a duplicate id, including one from an earlier Parse call into the
	            // same shared table.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static IdeaParserConfigLO Get(int id)
	    {
	        IdeaParserConfigLO data = null;
	        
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
	    public static System.Collections.Generic.Dictionary<int, IdeaParserConfigLO> Get()
	    {
	        // Returns the shared table itself, which is null until Parse has run.
	        return Dictionary;
	    }
	}
}
