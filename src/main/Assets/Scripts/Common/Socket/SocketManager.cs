/// <summary>
/// 长连接管理。没有服务器：本地回环，把发出的消息原样作为服务器消息交回ServerMgr
/// </summary>
public class SocketManager : Singleton<SocketManager>
{
    public void SendMessage(C2SVo vo)
    {
        var s2c = new S2CVo
        {
            Id = vo.Id,
            ModuleCode = vo.ModuleCode,
            CmdCode = vo.CmdCode,
            Data = vo.Data,
        };
        // The request returns to the pool before the reply is delivered, so only the fields
        // already copied into s2c survive. Data is copied as a reference.
        Singleton<PoolManager>.Instance.Recover(vo);
        Singleton<ServerMgr>.Instance.ReceiveMessage(s2c);
    }
}
