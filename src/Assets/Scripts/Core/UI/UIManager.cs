/*
 * Opens, orders, caches and closes UI panels under a single canvas root. Open reuses a panel that
 * is already shown, returns one still waiting for its prefab, or creates one; it then either shows
 * it at once or requests its prefab asynchronously and shows it in PrefabLoadedHandler.
 * InstanceDict holds open panels, OpenArgsDict pending ones, InstanceCacheDict panels closed
 * without destroying, and PrefabDict loaded prefabs. Every open and close recomputes the camera
 * lock and pauses or resumes UpdateManager. Init must run before anything touches the canvas,
 * camera or pointer data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIManager : SingletonEventListener<UIEventType, UIManager>, ICameraLockHandler
{
    /// <summary>
    /// Holds everything needed to finish an Open once the prefab arrives.
    /// </summary>
    class OpenArgs
    {
        public Type UiType { get; set; }
        public IPanel Panel { get; set; }
        public LayerType LayerType { get; set; }
        public object[] Args { get; set; }

        public OpenArgs(Type uiType, IPanel panel, LayerType layerType, object[] args)
        {
            this.UiType = uiType;
            this.Panel = panel;
            this.LayerType = layerType;
            this.Args = args;
        }
    }

    /// <summary>
    /// Pairs an open panel with the layer it was opened on; the layer is used for sort order and
    /// for closing by layer.
    /// </summary>
    class InstanceData
    {
        public IPanel Panel { get; set; }
        public LayerType LayerType { get; set; }

        public InstanceData(IPanel panel, LayerType layerType)
        {
            this.Panel = panel;
            this.LayerType = layerType;
        }
    }

    private Camera m_UICamera;
    private Canvas m_RootCanvas;
    private CanvasScaler m_CanvasScaler;
    /// <summary>
    /// 缓存UI实例列表。
    /// </summary>
    private Dictionary<Type, InstanceData> InstanceDict = new Dictionary<Type, InstanceData>();
    /// <summary>
    /// 缓存UI实例列表。
    /// </summary>
    private Dictionary<Type, IPanel> InstanceCacheDict = new Dictionary<Type, IPanel>();
    /// <summary>
    /// 缓存UI的Prefab对象列表。
    /// </summary>
    private Dictionary<Type, UnityEngine.Object> PrefabDict = new Dictionary<Type, UnityEngine.Object>();

    /// <summary>
    /// 缓存界面的OpenArgs列表（由于需要加载，在加载完成后显示）
    /// </summary>
    private Dictionary<Type, OpenArgs> OpenArgsDict = new Dictionary<Type, OpenArgs>();
    /// <summary>
    /// 关闭所有时的排除界面列表。
    /// </summary>
    private List<Type> m_CloseAllExceptionList = new List<Type>();

    /// <summary>
    /// 是否锁定摄像机
    /// </summary>
    private bool m_IsLockCamera;

    /// <summary>
    /// 是否暂停Update
    /// </summary>
    private bool m_IsPauseUpdate;

    /// <summary>
    /// 检测UI点击是否generals用。
    /// </summary>
    private PointerEventData m_EventData;
    /// <summary>
    /// UI射线检测结果列表generals用。
    /// </summary>
    private List<RaycastResult> m_RaycastList = new List<RaycastResult>();

    /// <summary>
    /// 最大分辨率比例
    /// </summary>
    private const float MaxResolution = 2.08f;

    /// <summary>
    /// 最小分辨率比例
    /// </summary>
    private const float MinResolution = 1.5f;

    /// <summary>
    /// 窗口排序间隔
    /// </summary>
    private const int SortOrderDistance = 5;

    /// <summary>
    /// 各层级间的最小间隔
    /// </summary>
    private const int LAYER_SORT_DISTANCE = 999;

    /// <summary>
    /// RectTransform of the UIRoot child; panels are parented here and its size is reported as
    /// CanvasSize.
    /// </summary>
    private RectTransform m_UIRoot;
    public Transform UIRoot { get { return m_UIRoot; } }

    /// <summary>
    /// 初始化UIRoot
    /// </summary>
    /// <param name="root"></param>
    /// <param name="layer"></param>
    public void Init(Transform root, int layer = 5)
    {
        // Requires UIRoot, with RectTransform, Canvas and CanvasScaler, and UICamera as direct
        // children of root.
        m_UIRoot = root.Find("UIRoot").GetComponent<RectTransform>();
        m_UICamera = root.Find("UICamera").GetComponent<Camera>();
        m_RootCanvas = root.Find("UIRoot").GetComponent<Canvas>();
        m_CanvasScaler = m_UIRoot.GetComponent<CanvasScaler>();
        // EventSystem.current must exist here; this pointer data is reused by every
        // CheckGuiRayCastObjects call.
        this.m_EventData = new PointerEventData(EventSystem.current);
        m_UIRoot.pivot = new Vector2(0.5f, 0.5f);

        // 保存配置
        if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC)
        {
            // On PC the saved resolution and full-screen flag are reapplied; setting IsFullScreen
            // also writes the flag back and saves it.
            var setting = Singleton<UserCacheMananger>.Instance.GetSetting();
            m_CanvasScaler.referenceResolution = new Vector2(setting.Resolution.x, setting.Resolution.y);
            this.IsFullScreen = setting.IsFullScreen;
        }
        // Runs after the reference resolution may have changed, so the match factor follows it.
        FixCanvasScale();

        // Registers this manager as an ICameraLockHandler with CameraManager.
        Singleton<CameraManager>.Instance.AddLockHandler(this);
    }

    /// <summary>
    /// 画面分辨率
    /// </summary>
    public Vector2 ResolutionSize
    {
        // Reads zero before Init has run.
        get { return (m_CanvasScaler != null) ? m_CanvasScaler.referenceResolution : Vector2.zero; }
        set
        {
            if (m_CanvasScaler != null)
            {
                // The new value is stored in the settings truncated to whole pixels, for example
                // 1920.6 becomes 1920, and then saved.
                m_CanvasScaler.referenceResolution = value;

                // 保存配置
                Singleton<UserCacheMananger>.Instance.GetSetting().Resolution = new Vector2Int((int)m_CanvasScaler.referenceResolution.x, (int)m_CanvasScaler.referenceResolution.y);
                Singleton<UserCacheMananger>.Instance.SaveSetting(false);
            }
        }
    }

    /// <summary>
    /// 全屏显示
    /// </summary>
    public bool IsFullScreen
    {
        get { return Screen.fullScreen; }
        set
        {
            // The screen mode is applied first; the setting is persisted only when GetSetting
            // returns one.
            Screen.fullScreen = value;

            // 保存配置
            var setting = Singleton<UserCacheMananger>.Instance.GetSetting();
            if (setting != null)
            {
                setting.IsFullScreen = value;
                Singleton<UserCacheMananger>.Instance.SaveSetting(false);
            }
        }
    }

    /// <summary>
    /// 自适应调整生效
    /// </summary>
    public void FixCanvasScale()
    {
        // 0.58 is the span from MinResolution 1.5 to MaxResolution 2.08.
        var maxDeltaMatch = 0.58f;              // 比例匹配的最大差值
        // Maps the reference aspect ratio from 1.5..2.08 onto 0..1, so narrower ratios match width
        // and wider ones match height. For example, 1920x1080 gives (1.778 - 1.5) / 0.58 ≈ 0.48,
        // while 2400x1080 (2.22) clamps to 1.
        var matchWidthOrHeight = Mathf.Clamp(((m_CanvasScaler.referenceResolution.x / m_CanvasScaler.referenceResolution.y) - MinResolution) / maxDeltaMatch, 0f, 1f);
        m_CanvasScaler.matchWidthOrHeight = matchWidthOrHeight;
    }

    /// <summary>
    /// Returns the cached panel for a type that was closed without destroying, stopping any running
    /// animation first. Otherwise it builds a new instance by full type name from SystemManager's
    /// assembly, which yields null when the name is not found there.
    /// </summary>
    private IPanel CreateInstance(Type type)
    {
        IPanel panel = null;
        if (InstanceCacheDict.ContainsKey(type))
        {
            panel = InstanceCacheDict[type];

            // 重新创建，停止动画
            if (panel.IsPlayingUiAnimation)
            {
                panel.StopPanelAnimation(false);
            }

            return panel;
        }

        string typeName = type.FullName;
        panel = Singleton<SystemManager>.Instance.Assembly.CreateInstance(typeName) as IPanel;
        return panel;
    }

    /// <summary>
    /// 根据类型获取Prefab对象。
    /// </summary>
    public UnityEngine.Object GetPrefab(Type uiType)
    {
        if (PrefabDict.ContainsKey(uiType))
            return PrefabDict[uiType];

        return null;
    }

    public IPanel Open(Type uiType, params object[] args)
    {
        return Open(uiType, LayerType.PopPanel, args);
    }
    public IPanel Open(Type uiType, LayerType layerType = LayerType.PopPanel)
    {
        return Open(uiType, layerType, null);
    }
    /// <summary>
    /// 开启窗口接口
    /// </summary>
    /// <param name="uiType"></param>
    /// <returns></returns>
    public IPanel Open(Type uiType, LayerType layerType, params object[] args)
    {
        // 已存在此UI，直接传递参数打开
        if (InstanceDict.ContainsKey(uiType))
        {
            // An already open panel is just reopened with the new arguments; its layer and sort
            // order stay as they were.
            InstanceDict[uiType].Panel.Open(args);
            return InstanceDict[uiType].Panel;
        }

        // 已加入创建列表
        if (OpenArgsDict.ContainsKey(uiType))
        {
            // While the prefab is still loading, the same pending panel is returned and this
            // call's arguments are not kept.
            return OpenArgsDict[uiType].Panel;
        }

        // 这里从缓存中创建
        var panel = CreateInstance(uiType);
        if (panel == null)
        {
            Singleton<LogMgr>.Instance.LogError("找不到对应Panel的定义:" + uiType.FullName);
            return null;
        }

        // 已加载Prefab
        if (PrefabDict.ContainsKey(uiType))
        {
            // A loaded prefab is taken to mean the panel was initialised before, so DoOpenUI is
            // told to skip Init.
            DoOpenUI(uiType, panel, layerType, true, args);
        }
        else
        {
            // Otherwise the request is parked and the prefab is loaded by the panel's prefab name.
            OpenArgsDict[uiType] = new OpenArgs(uiType, panel, layerType, args);
            Singleton<GameResMgr>.Instance.GetUIPrefabAsync(panel.GetPrefabName(), PrefabLoadedHandler);
        }
        return panel;
    }

    /// <summary>
    /// Matches the loaded prefab to a pending request by comparing the prefab's name with the short
    /// name of each waiting type, so a prefab must be named exactly like its panel class. Only the
    /// first match is handled. If the request was cancelled or closed meanwhile, nothing matches
    /// and the prefab is not cached.
    /// </summary>
    private void PrefabLoadedHandler(object data, params object[] args)
    {
        var prefab = data as UnityEngine.Object;
        string uiName = prefab.name;
        var enumerator = OpenArgsDict.GetEnumerator();

        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Key.Name == uiName)
            {
                if (!PrefabDict.ContainsKey(enumerator.Current.Key))
                {
                    PrefabDict.Add(enumerator.Current.Key, prefab);
                }
                if (OpenArgsDict.ContainsKey(enumerator.Current.Key))
                {
                    var openArg = OpenArgsDict[enumerator.Current.Key];
                    OpenArgsDict.Remove(enumerator.Current.Key);
                    DoOpenUI(openArg.UiType, openArg.Panel, openArg.LayerType, false, openArg.Args);
                }
                // Leaving the loop here means the enumerator is not advanced after the entry was
                // removed.
                break;
            }
        }
        enumerator.Dispose();
    }

    /// <summary>
    /// 取消所有正在打开的渠道列表
    /// </summary>
    public void CancelAllOpening()
    {
        // Pending requests are dropped, so prefabs that finish loading later open nothing.
        OpenArgsDict.Clear();
    }

    private void DoOpenUI(Type uiType, IPanel panel, LayerType layerType, bool isInited, object[] args)
    {
        // Taken before the panel is registered, so the count covers only panels already open on
        // this layer and the new one gets the next slot.
        int downOffsetSort = GetLayerSort(layerType);

        // layerType要放这，记录打开的顺序，顺序要先
        InstanceDict.Add(uiType, new InstanceData(panel, layerType));

        // 其他的关闭界面动画不重置
        panel.StopPanelAnimation(false);

        // UI初始化
        if (isInited == false)
        {
            panel.Init(uiType);
        }

        // 添加到显示层
        AddChild(panel.DisplayObject);

        // 设置界面顺序
        panel.LayerSort = downOffsetSort;
        panel.ResetLayout();

        // 打开界面
        panel.Open(args);
        panel.PlayOpenAnimation();

        // 界面上需要锁摄像机的类型UI的初始化
        CheckCameraLocked();

        // Listeners receive the panel itself as the event data.
        DispatchEvent(UIEventType.Open, panel);
    }
    /// <summary>
    /// Closes a panel by type. A request still waiting for its prefab is simply cancelled. An open
    /// panel leaves InstanceDict and, unless isDestroy is set, is kept in InstanceCacheDict for the
    /// next Open. With isDestroy its cache entry and prefab are dropped, and a cached panel that is
    /// not open still gets its close animation played with the destroy flag.
    /// </summary>
    public void Close(Type uiType, bool isDestroy = false)
    {
        // 删除僵尸UI
        if (OpenArgsDict.ContainsKey(uiType))
        {
            OpenArgsDict.Remove(uiType);
            // Returning here also skips the camera-lock refresh and the Close event.
            return;
        }

        IPanel uiParser = null;

        // 打开了的UI
        if (InstanceDict.ContainsKey(uiType))
        {
            uiParser = InstanceDict[uiType].Panel;
            InstanceDict.Remove(uiType);
        }

        // 移除缓存
        if (isDestroy)
        {
            if (InstanceCacheDict.ContainsKey(uiType))
            {
                if (uiParser == null)
                    uiParser = InstanceCacheDict[uiType];
                InstanceCacheDict.Remove(uiType);
            }
            if (PrefabDict.ContainsKey(uiType))
                PrefabDict.Remove(uiType);
        }
        else
        {
            if (uiParser != null && InstanceCacheDict.ContainsKey(uiType) == false)
                InstanceCacheDict.Add(uiType, uiParser);
        }

        // 界面关闭调用
        if (uiParser != null)
        {
            uiParser.PlayCloseAnimation(isDestroy);
        }

        // 界面上需要锁摄像机的类型UI的关闭
        CheckCameraLocked();

        // Unlike Open, the event data is this manager, not the panel.
        DispatchEvent(UIEventType.Close, this);
    }

    public bool IsOpen(Type uiType)
    {
        return InstanceDict.ContainsKey(uiType);
    }

    /// <summary>
    /// 判断UI窗口是否就绪可见
    /// </summary>
    /// <returns></returns>
    public bool IsPrepare(Type uiType)
    {
        // Ready means open and not playing a UI animation.
        var panel = GetPanel(uiType);
        return panel != null && !panel.IsPlayingUiAnimation;
    }

    public IPanel GetPanel(Type uiType)
    {
        if (InstanceDict.ContainsKey(uiType))
        {
            return InstanceDict[uiType].Panel;
        }
        return null;
    }

    /// <summary>
    /// 获取已打开的界面
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetPanel<T>() where T : Panel
    {
        var uiType = typeof(T);
        if (InstanceDict.ContainsKey(uiType))
        {
            // Gives null if the open panel is not a T.
            return InstanceDict[uiType].Panel as T;
        }
        return null;
    }

    /// <summary>
    /// Looks up an open panel by short type name; the first match in enumeration order wins.
    /// </summary>
    public IPanel GetPanel(string uiName)
    {
        var enumerator = InstanceDict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Key.Name == uiName)
            {
                return enumerator.Current.Value.Panel;
            }
        }
        enumerator.Dispose();
        return null;
    }

    public void ShowUI(Type uiType)
    {
        var panel = GetPanel(uiType);
        if (panel != null)
        {
            panel.Show();
        }
    }

    public void HideUI(Type uiType)
    {
        var panel = GetPanel(uiType);
        if (panel != null)
        {
            panel.Hide();
        }
    }

    public void CloseAll(bool isDestroy = false)
    {
        CloseAll(isDestroy, null);
    }
    /// <summary>
    /// Closes every open panel except those in the persistent exception list and in withouts. With
    /// isDestroy, every cached type is added as well, whether or not it is an exception, so its
    /// instance and prefab are discarded.
    /// </summary>
    public void CloseAll(bool isDestroy = false, params Type[] withouts)
    {
        // With nothing open, nothing is closed, cached panels included.
        if (InstanceDict.Count <= 0) return;

        var exceptionList = new List<Type>();
        if (m_CloseAllExceptionList.Count > 0)
            exceptionList.AddRange(m_CloseAllExceptionList);
        if (withouts != null && withouts.Length > 0)
            exceptionList.AddRange(withouts);

        var closeList = new List<Type>();
        if (exceptionList.Count > 0)
        {
            var enumerator = InstanceDict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!exceptionList.Contains(enumerator.Current.Key))
                    closeList.Add(enumerator.Current.Key);
            }
            enumerator.Dispose();
        }
        else
        {
            closeList.AddRange(InstanceDict.Keys.ToList());
        }

        if (isDestroy)
        {
            var enumerator = InstanceCacheDict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (closeList.Contains(enumerator.Current.Key) == false)
                    closeList.Add(enumerator.Current.Key);
            }
            enumerator.Dispose();
        }

        // Types are collected first and closed afterwards, because Close removes entries from the
        // dictionaries that were scanned.
        for (int index = 0; index < closeList.Count; index++)
        {
            Close(closeList[index], isDestroy);
        }
    }

    /// <summary>
    /// Closes every open panel registered on the given layer; cached types are considered only when
    /// they are also open on that layer.
    /// </summary>
    public void CloseAll(LayerType layerType, bool isDestroy = false)
    {
        if (InstanceDict.Count <= 0) return;

        var matchList = new List<Type>();
        var enumerator = InstanceDict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.LayerType == layerType)
                matchList.Add(enumerator.Current.Key);
        }
        enumerator.Dispose();

        if (isDestroy)
        {
            var enumeratorCache = InstanceCacheDict.GetEnumerator();
            while (enumeratorCache.MoveNext())
            {
                if (InstanceDict.ContainsKey(enumeratorCache.Current.Key))
                {
                    if (InstanceDict[enumeratorCache.Current.Key].LayerType == layerType)
                        matchList.Add(enumeratorCache.Current.Key);
                }
            }
            enumeratorCache.Dispose();
        }

        for (int index = 0; index < matchList.Count; index++)
        {
            Close(matchList[index], isDestroy);
        }
    }

    /// <summary>
    /// Renumbers the open panels of a layer in enumeration order as base plus 5 per position, and
    /// returns the next free value; the base is the LayerType's numeric value. For example, with
    /// two PopPanels open they get base and base+5, and the result is base+10.
    /// </summary>
    private int GetLayerSort(LayerType layerType)
    {
        var count = 0;
        var enumerator = InstanceDict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.LayerType == layerType)
            {
                enumerator.Current.Value.Panel.LayerSort = (int)layerType + count * SortOrderDistance;
                count++;
            }
        }
        enumerator.Dispose();

        return (int)layerType + count * SortOrderDistance;
    }
    /// <summary>
    /// Activates the object and, only when it has no parent yet, puts it under UIRoot at local
    /// origin with unit scale; an object that already has a parent keeps its place.
    /// </summary>
    public void AddChild(GameObject displayOjbect)
    {
        if (!displayOjbect.activeSelf)
            displayOjbect.SetActive(true);

        if (displayOjbect.transform.parent != null)
            return;

        displayOjbect.transform.SetParent(UIRoot);
        displayOjbect.transform.localPosition = Vector3.zero;
        displayOjbect.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Binds an animation to the open panel whose class short name is uiName; logs an error if no
    /// such panel is open.
    /// </summary>
    public void AddPanelAnimationRelation(string uiName, IUIAnimation animation)
    {
        var panel = GetPanel(uiName);
        if (panel == null)
        {
            Singleton<LogMgr>.Instance.LogError("动画关联的界面【" + uiName + "】并没有创建，请检查挂动画的脚本指定的窗口名是否正确！");
            return;
        }

        panel.BindAnimation(animation);
    }

    /// <summary>
    /// 界面点击判断。
    /// </summary>
    /// <returns></returns>
    public bool IsRaycastUI()
    {
        // 判断UGUI射线
        if (EventSystem.current.IsPointerOverGameObject()) return true;

        // 判断UGUIText射线
        if (CheckGuiRayCastObjects()) return true;

        return false;
    }
    // 当使用blockRaycast属性时，这个文本元素不再阻止射线
    // 所以，要增加额外的射线判断
    private bool CheckGuiRayCastObjects()
    {
        // Casts from the current mouse position against every raycaster of the current
        // EventSystem, reusing the same pointer data and result list on each call.
        this.m_EventData.pressPosition = Input.mousePosition;
        this.m_EventData.position = Input.mousePosition;

        this.m_RaycastList.Clear();
        if (EventSystem.current != null)
            EventSystem.current.RaycastAll(this.m_EventData, this.m_RaycastList);

        // Yields false when no EventSystem is current.
        return (this.m_RaycastList.Count > 0);
    }


    /// <summary>
    /// Recomputes the lock flag from all open panels and pauses UpdateManager while any open panel
    /// asks for paused time, resuming it otherwise; Open and Close both call this after changing
    /// InstanceDict.
    /// </summary>
    private void CheckCameraLocked()
    {
        m_IsLockCamera = GetIsLockCamera();

        if (IsPauseTime())
        {
            Singleton<UpdateManager>.Instance.Pause();
        }
        else
        {
            Singleton<UpdateManager>.Instance.Resume();
        }
    }

    /// <summary>
    /// True as soon as one open panel has IsLockCamera set.
    /// </summary>
    public bool GetIsLockCamera()
    {
        if (InstanceDict.Count <= 0) return false;

        var result = false;
        var enumerator = InstanceDict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.Panel.IsLockCamera)
            {
                result = true;
                break;
            }
        }
        enumerator.Dispose();

        return result;
    }

    /// <summary>
    /// Same scan as GetIsLockCamera, but for IsPauseTime.
    /// </summary>
    public bool IsPauseTime()
    {
        if (InstanceDict.Count <= 0) return false;

        var result = false;
        var enumerator = InstanceDict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.Panel.IsPauseTime)
            {
                result = true;
                break;
            }
        }
        enumerator.Dispose();

        return result;
    }

    /// <summary>
    /// 是否锁屏。
    /// </summary>
    public bool IsLockCamera
    {
        get { return m_IsLockCamera; }
    }

    /// <summary>
    /// 是否锁场景点击。
    /// </summary>
    public bool IsLockSceneClick
    {
        // Scene clicks are locked by the same flag as the camera.
        get { return m_IsLockCamera; }
    }

    public bool IsLockUiClick
    {
        get { return false; }
    }

    public bool IsPauseUpdate
    {
        get { return m_IsPauseUpdate; }
    }

    /// <summary>
    /// 判断是否存在弹出UI。
    /// </summary>
    /// <returns></returns>
    public bool IsWithoutPopUi()
    {
        // Returns false as soon as any open panel is on the PopPanel layer.
        var enumerator = InstanceDict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Value.LayerType == LayerType.PopPanel)
            {
                return false;
            }
        }
        enumerator.Dispose();

        return true;
    }

    /// <summary>
    /// 添加关闭所有UI的异常类型列表
    /// </summary>
    /// <param name="type"></param>
    public void AddCloseAllException(Type type)
    {
        // Each type is stored once and stays in effect for every later CloseAll(bool) call until
        // it is removed.
        if (!m_CloseAllExceptionList.Contains(type))
        {
            m_CloseAllExceptionList.Add(type);
        }
    }

    /// <summary>
    /// 删除关闭所有UI的异常类型列表
    /// </summary>
    /// <param name="type"></param>
    public void RemoveCloseAllException(Type type)
    {
        if (m_CloseAllExceptionList.Contains(type))
        {
            m_CloseAllExceptionList.Remove(type);
        }
    }

    public Camera Camera { get { return m_UICamera; } }
    public Vector2 CanvasSize { get { return m_UIRoot.sizeDelta; } }
    public Vector3 GetCanvasFitPosition(Vector3 position)
    {
        // Converts a screen position into canvas units by dividing x and y by the canvas scale
        // factor; for example, (800, 400) at factor 2 becomes (400, 200), with z unchanged.
        return new Vector3(position.x / m_RootCanvas.scaleFactor, position.y / m_RootCanvas.scaleFactor, position.z);
    }

    public void Destroy()
    {
        // Only removes event listeners; panels, caches and the lock-handler registration are left
        // as they are.
        ClearEventListener();
    }
}
