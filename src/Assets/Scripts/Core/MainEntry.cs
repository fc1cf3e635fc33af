/*
 * Boots the game from a scene object. Awake sets the platform type and initialises the settings
 * cache, UIManager, HttpMgr and BuglyManager. Start applies the saved language, shows the matching
 * logo and hands StartLogic to the plugin loader. StartLogic initialises stages and the HUD, then
 * loads local data, waits 0.5 seconds, switches to the Login stage and finally destroys the start
 * image. Unity's per-frame callbacks are forwarded to UpdateManager, and user data is auto-saved
 * on pause and on quit.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainEntry : MonoBehaviour
{
    /// <summary>
    /// 启动图
    /// </summary>
    [SerializeField]
    public GameObject m_StartImageGo;

    /// <summary>
    /// 启动图中的LogoCn
    /// </summary>
    [SerializeField]
    public GameObject m_LogoCnGo;

    /// <summary>
    /// 启动图中的LogoEn
    /// </summary>
    [SerializeField]
    public GameObject m_LogoEnGo;

    void Awake()
    {
        InitAppPlatformType();//最先初始化

        //==配置加载（因为其余的需要有配置数据）
        Singleton<UserCacheMananger>.Instance.Init();

        // UIManager临时放这还是挂在GameMain下
        Singleton<UIManager>.Instance.Init(this.gameObject.transform);
        Singleton<HttpMgr>.Instance.Init(Singleton<GameResMgr>.Instance.CacheTransform, Singleton<GameResMgr>.Instance.CacheTransform);
        Singleton<BuglyManager>.Instance.Init();

        // Keeps the device screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start()
    {
        // 设置当前游戏语言
        LaMgr.LanguageType = Singleton<UserCacheMananger>.Instance.GetSetting().LanguageType;

        var languageType = LaMgr.LanguageType;
        // Any language other than CN shows the English logo.
        switch (languageType)
        {
            case LanguageType.CN:
                if (m_LogoCnGo != null)
                    m_LogoCnGo.SetActive(true);
                if (m_LogoEnGo != null)
                    m_LogoEnGo.SetActive(false);
                break;
            default:
                if (m_LogoCnGo != null)
                    m_LogoCnGo.SetActive(false);
                if (m_LogoEnGo != null)
                    m_LogoEnGo.SetActive(true);
                break;
        }

        Singleton<PluginsLoaderManager>.Instance.Start(StartLogic);
    }

    void Update()
    {
        Singleton<UpdateManager>.Instance.OnUpdate(Time.deltaTime);
    }
    void LateUpdate()
    {
        Singleton<UpdateManager>.Instance.OnLateUpdate(Time.deltaTime);
    }
    void OnDrawGizmos()
    {
        Singleton<UpdateManager>.Instance.OnDrawGizmos();
    }
    void FixedUpdate()
    {
        // The fixed-step callback passes fixedDeltaTime rather than deltaTime.
        Singleton<UpdateManager>.Instance.OnFixedUpdate(Time.fixedDeltaTime);
    }
    void OnApplicationFocus(bool hasFocus)
    {

    }
    void OnApplicationPause(bool paused)
    {
 
        // Resuming from pause checks relogin rewards instead of saving.
        if (paused)
        {
            Model<UserModel, UserModelEventType>.Instance.AutoSave();
        }
        else
        {
            Model<UserModel, UserModelEventType>.Instance.CheckReLoginRewards();
        }
    }
    void OnApplicationQuit()
    {
        Model<UserModel, UserModelEventType>.Instance.AutoSave();
    }

    private void StartLogic()
    {
        // 加载资源缓存数据
        Model<NetRecordModel, NetRecordModelEventType>.Instance.InitModelCacheData();

        // 管理模块初始化
        Singleton<StageManager>.Instance.Init();
        Singleton<HUDManager>.Instance.Init(this.gameObject.transform);

        // 检查本地数据加载
        if (!Singleton<LocalDataMgr>.Instance.HasInited)
        {
            Singleton<LocalDataMgr>.Instance.Load(LocalDataLoadComplete);
        }
    }

    private void InitAppPlatformType()
    {
        Model<UserModel, UserModelEventType>.Instance.AppPlatformType = AppPlatformType.Android_CN;
    }

    private void LocalDataLoadComplete()
    {
        // 展示logo界面，显示0.5秒
        Singleton<TimerHeap>.Instance.CallLaterForce(0.5f, ToLoginStageHanlder);
    }

    private void ToLoginStageHanlder()
    {
        TalkingDataGA.OnEvent(AnalyzeEventType.EntyGame.ToString(), null);
        // The start image is destroyed only after the Login stage change reports completion.
        Singleton<StageManager>.Instance.ChangeStage(StageType.Login, ChangeStageCallback);
    }

    private void ChangeStageCallback()
    {
        // 关闭启动界面
        if (m_StartImageGo != null)
        {
            GameObject.DestroyImmediate(m_StartImageGo);
            m_StartImageGo = null;
        }
    }
}
