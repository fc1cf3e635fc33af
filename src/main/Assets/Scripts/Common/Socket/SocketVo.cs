/// <summary>
/// 模块号
/// </summary>
public enum ModuleType
{
    System,
}

/// <summary>
/// 客户端发往服务器的消息
/// </summary>
public class C2SVo : IPoolInstance
{
    public long Id;
    public long Uid;
    public string UserName;
    public byte ModuleCode;
    public sbyte CmdCode;
    public C2SVo Data;

    public void Impl()
    {
    }

    /// <summary>
    /// Clears Id, Uid, UserName and Data but leaves ModuleCode and CmdCode, so a reused instance
    /// keeps its old codes until they are set again.
    /// </summary>
    public void Recover()
    {
        Id = 0;
        Uid = 0;
        UserName = null;
        Data = null;
    }
}

/// <summary>
/// 服务器发回客户端的消息
/// </summary>
public class S2CVo
{
    public long Id;
    /// <summary>
    /// SocketManager copies C2SVo's byte module code and sbyte command code into these int fields
    /// by implicit widening.
    /// </summary>
    public int ModuleCode;
    public int CmdCode;
    public object Data;
}
