/*
 * Lets derived views send module commands through the ServerMgr singleton.
 */
using System;

public class View
{
    protected void SendMessage(ModuleType module, Enum cmd, C2SVo data, params object[] clientData)
    {
        Singleton<ServerMgr>.Instance.SendMessage(module, cmd, data, clientData);
    }
}
