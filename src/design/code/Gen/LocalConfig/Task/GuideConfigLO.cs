/*
 * Reads guide steps keyed by string id from a binary stream into a static dictionary. The four
 * condition and link strings are nulled when empty. Desc is stored raw and passed through
 * LaMgr.GetLa on read. Get guards against null ids, so passing an empty Next to Get returns null
 * instead of throwing.
 */
using System.IO;

namespace Task
{
	//引导配置
	public class GuideConfigLO
	{
		public static readonly string urlKey = "Task_GuideConfigLO";

		//编号
		public string id { get; private set; }
		//是否非任务引导
		public bool IsOther { get; private set; }
		//触发条件
		public string TriggerCondition { get; private set; }
		//结束条件
		public string EndCondition { get; private set; }
		//下一步
		public string Next { get; private set; }
		//引导目标（返回界面节点的表达式）
		public string Target { get; private set; }
		//提示
		private string m_Desc;
		public string Desc
		{
			get { return LaMgr.GetLa(m_Desc); }
			private set { m_Desc = value; }
		}
		//剧情对话
		public int Story { get; private set; }

		//解析数据
		public static GuideConfigLO ParseData(BinaryReader br)
		{
			var data = new GuideConfigLO();
			// The id itself is not nulled when empty, so an empty string can become a key.
			data.id = br.ReadString();
			data.IsOther = br.ReadBoolean();
			data.TriggerCondition = br.ReadString();
			if (string.IsNullOrEmpty(data.TriggerCondition))
			{
				data.TriggerCondition = null;
			}
			data.EndCondition = br.ReadString();
			if (string.IsNullOrEmpty(data.EndCondition))
			{
				data.EndCondition = null;
			}
			data.Next = br.ReadString();
			if (string.IsNullOrEmpty(data.Next))
			{
				data.Next = null;
			}
			data.Target = br.ReadString();
			if (string.IsNullOrEmpty(data.Target))
			{
				data.Target = null;
			}
			data.Desc = br.ReadString();
			data.Story = br.ReadInt32();

			return data;
		}

		//全局数据
		public static System.Collections.Generic.Dictionary<string, GuideConfigLO> Dictionary { get; private set; }

		//加载config的方法
		public static void Parse(BinaryReader br)
		{
			if (Dictionary == null)
			{
				Dictionary = new System.Collections.Generic.Dictionary<string, GuideConfigLO>();
			}

			var count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				var data = ParseData(br);
				// Duplicate ids throw ArgumentException and stop the load.
				Dictionary.Add(data.id, data);
			}
		}

		//从全局数据中获取对应id的对象
		public static GuideConfigLO Get(string id)
		{
			GuideConfigLO data = null;
			// TryGetValue throws ArgumentNullException on a null key; because of this check,
			// Get(null) returns null instead.
			if (Dictionary != null && id != null && Dictionary.TryGetValue(id, out data))
			{
				return data;
			}
			return null;
		}

		//获取全局数据
		public static System.Collections.Generic.Dictionary<string, GuideConfigLO> Get()
		{
			return Dictionary;
		}
	}
}
