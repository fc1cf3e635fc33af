/// <summary>
/// 崩溃上报（Bugly），异常由插件记录
/// </summary>
public class BuglyManager : Singleton<BuglyManager>
{
    private const string AppId = "YOUR_BUGLY_APP_ID";

    private bool m_IsInited;

    public void Init()
    {
        // m_IsInited makes every later Init return at once, so the agent is configured only on the
        // first call, with debug mode off.
        if (m_IsInited) return;

        m_IsInited = true;
        BuglyAgent.ConfigDebugMode(false);
        BuglyAgent.InitWithAppId(AppId);
        BuglyAgent.EnableExceptionHandler();
    }
}
