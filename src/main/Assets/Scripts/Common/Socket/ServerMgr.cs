/*
 * Routes server messages to handlers registered per module and command code. SendMessage fills a
 * pooled C2SVo with a new sequential id and stores any client-side arguments under that id.
 * ReceiveMessage buffers replies and schedules a forced timer; when it fires, each buffered reply
 * is matched to its handler and to the stored client arguments with the same id, which are then
 * removed.
 */
using System;
using System.Collections.Generic;

public class ServerMgr : Singleton<ServerMgr>
{
    // 消息处理器字典
    private Dictionary<int,Dictionary<int,Action<S2CVo, Object[]>>> m_MessageHandlers = new Dictionary<int,Dictionary<int,Action<S2CVo, Object[]>>>();
    // 缓存用于处理的消息
    private List<S2CVo> m_ReceiveStore = new List<S2CVo>();
    // 缓存客户端发去的数据
    private Dictionary<long, Object[]> m_ClienDatas = new Dictionary<long, object[]>();

    /// <summary>
    /// 注册消息处理器
    /// </summary>
    public void Register(Enum module,Enum cmd,Action<S2CVo, Object[]> fun)
    {
        // Keys are the enums' hash codes, which for int-backed enums are their numeric values, so
        // different enum types with equal values share a slot.
        if (m_MessageHandlers.ContainsKey(module.GetHashCode()) == false)
        {
            m_MessageHandlers[module.GetHashCode()] = new Dictionary<int,Action<S2CVo, object[]>>();
        }

        // Registering the same module and command again replaces the earlier handler.
        m_MessageHandlers[module.GetHashCode()][cmd.GetHashCode()] = fun;

        Singleton<LogMgr>.Instance.Log("注册消息处理器，", "模块号:" + module, " 指令号:" + cmd);
    }

    public void SendMessage(ModuleType module, Enum cmd, C2SVo data, params Object[] clientData)
    {
        C2SVo tData = Singleton<PoolManager>.Instance.Impl<C2SVo>();
        // Ids come from the shared "System" counter in SystemManager, so they increase by one per
        // send and replies can be matched to requests.
        tData.Id = Singleton<SystemManager>.Instance.GetId( ModuleType.System.ToString() );
        tData.Uid = 123456;
        tData.UserName = "二狗蛋";
        // Only the low 8 bits survive the casts: for example, a module value of 300 becomes 44,
        // and a command value of 200 becomes -56 as sbyte.
        tData.ModuleCode =(byte) module.GetHashCode();
        tData.CmdCode = (sbyte)cmd.GetHashCode();
        tData.Data = data;

        // A params array is empty rather than null when no extra arguments are given, so an entry
        // is stored for every send unless null is passed explicitly. Each entry stays until a
        // reply with the same Id is handled.
        if (clientData != null)
        {
            m_ClienDatas.Add(tData.Id, clientData);
        }

        Singleton<SocketManager>.Instance.SendMessage(tData);
    }

    public void ReceiveMessage(S2CVo vo)
    {
        m_ReceiveStore.Add(vo);
        // Each received message schedules its own call one second later on Time.time. The first
        // call to fire drains the whole buffer, and later calls find it empty.
        Singleton<TimerHeap>.Instance.CallLaterForce(1.0f, DelayReceiveHandler);
    }

    private Action<S2CVo, Object[]> GetHandler(int module, int cmd)
    {
        // 是否存在该模块
        if (m_MessageHandlers.ContainsKey(module) == false)
        {
            Singleton<LogMgr>.Instance.LogError("找不到对应的消息处理器，【模块号：" + module + "】");
            return null;
        }

        // 获取该模块下的消息模块所有处理器
        Dictionary<int, Action<S2CVo, Object[]>> dic = m_MessageHandlers[module];

        // 是否存在该命令处理器
        if (dic.ContainsKey(cmd) == false)
        {
            Singleton<LogMgr>.Instance.LogError("找不到对应的消息处理器，【模块号：" + module + "】【指令号：" + cmd + "】");
            return null;
        }

        // 返回该命令处理器
        return dic[cmd];
    }

    private void DelayReceiveHandler()
    {
        // 首先要判断是否有消息
        if (m_ReceiveStore.Count > 0)
        {
            // The count is read once before the loop, so messages appended by a handler during the
            // loop are not visited.
            for (int i = 0, i2 = m_ReceiveStore.Count; i < i2; ++i)
            {
                S2CVo vo = m_ReceiveStore[i];
                Action<S2CVo, Object[]> handler = GetHandler(vo.ModuleCode, vo.CmdCode);
                Object[] clientData = null;
                if (m_ClienDatas.ContainsKey(vo.Id))
                {
                    clientData = m_ClienDatas[vo.Id];
                    m_ClienDatas.Remove(vo.Id);
                }

                // An exception from one handler is logged with its codes, and the loop moves on to
                // the remaining messages.
                try
                {
                    handler(vo, clientData);
                }
                catch (Exception e)
                {
                    Singleton<LogMgr>.Instance.LogError("业务处理发生错误，【模块号：" + vo.ModuleCode + "】" + "【指令号：" + vo.CmdCode + "】");
                    Singleton<LogMgr>.Instance.LogException(e);
                }
            }
            m_ReceiveStore.Clear();
        }
    }
}
