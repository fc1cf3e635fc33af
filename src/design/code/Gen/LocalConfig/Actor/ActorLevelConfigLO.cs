/*
 * Reads level records from a binary stream into a static table keyed by id, and serves lookups
 * from that table. Parse reads a record count and then calls ParseData once per record. Each
 * record is three little-endian Int32 values, in the order id, Exp, TaskCost. Lookups return null
 * until Parse has run.
 */
using System.IO;

namespace Actor
{
	public class ActorLevelConfigLO
	{
		public static readonly string urlKey = "Actor_ActorLevelConfigLO";

		//编号
		public int id { get; private set; }
		//升级所需经验
		public int Exp { get; private set; }
		//升级后提升的可做任务数
		public int TaskCost { get; private set; }

		//解析数据
		public static ActorLevelConfigLO ParseData(BinaryReader br)
		{
			var data = new ActorLevelConfigLO();
			data.id = br.ReadInt32();
			data.Exp = br.ReadInt32();
			data.TaskCost = br.ReadInt32();

			return data;
		}

	    //全局数据
	    public static System.Collections.Generic.Dictionary<int, ActorLevelConfigLO> Dictionary { get; private set; }

	    //加载config的方法
	    public static void Parse(BinaryReader br)
	    {
	        if (Dictionary == null)
	        {
	            Dictionary = new System.Collections.Generic.Dictionary<int, ActorLevelConfigLO>();
	        }

	        // With a count of 2, this consumes 4 bytes for the count plus 2 × 12 bytes of records,
	        // 28 bytes in all.
	        var count = br.ReadInt32();
	        for (int i = 0; i < count; i++)
	        {
	            var data = ParseData(br);

	            // The table is never cleared, so Add throws on a repeated id, including an id
	            // loaded by an earlier Parse call.
	            Dictionary.Add(data.id, data); 
	        }

	        
	    }

	    //从全局数据中获取对应id的对象
	    public static ActorLevelConfigLO Get(int id)
	    {
	        ActorLevelConfigLO data = null;
	        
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
	    public static System.Collections.Generic.Dictionary<int, ActorLevelConfigLO> Get()
	    {
	        return Dictionary;
	    }
	}
}
