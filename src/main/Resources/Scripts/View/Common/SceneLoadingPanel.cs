/*
 * Scene loading screen with a progress bar that eases forward while loading and fills fully only
 * after real progress reaches 1 and a minimum time has passed. Open takes a LoadingPanelArgs
 * holding the progress source and a completion callback, resets state and registers for late
 * updates. Each OnLateUpdate advances the bar, and after a short hold at 100% the callback runs
 * once and the panel unregisters. Sprite renderers and the info canvas are kept above the panel's
 * sort order, and the CN or EN logo is shown by current language.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneLoadingPanel : Panel, IForceLateUpdate
{
    /// <summary>
    /// Open argument bundling the progress source polled each frame and the action run when loading
    /// finishes.
    /// </summary>
    public class LoadingPanelArgs
    {
        public IProgressHandler ProgressHandler { get; set; }

        public Action Callback { get; set; }

        public LoadingPanelArgs(IProgressHandler progressHandler, Action callback)
        {
            ProgressHandler = progressHandler;

            Callback = callback;
        }
    }

    private IProgressHandler m_ProgressHandler;
    private Action m_Callback;

    private float m_LoadingTime;
    private float m_CompleteDelayTime;

    /// <summary>
    /// FakerSpeed scales the eased advance, MinLoadTime is the shortest time before full-speed
    /// fill, and CompleteDelayTime is the hold at 100% before the callback.
    /// </summary>
    private const float FakerSpeed = 0.3f;
    private const float MinLoadTime = 1.0f;
    private const float CompleteDelayTime = 0.5f;

    private float m_Progress;
    private bool m_IsComplete;

    private Slider m_Slider;
    private Canvas m_InfosCanvas;
    private Text m_ProgressText;
    private SpriteRenderer[] m_Renders;

    private GameObject m_LogoCnGo;
    private GameObject m_LogoEnGo;

    public override void Init(Type uiType)
    {
        base.Init(uiType);
        
        m_Slider = opLogicBase.GetComponent<Slider>("Slider");
        m_InfosCanvas = opLogicBase.GetComponent<Canvas>("Infos");
        m_ProgressText = opLogicBase.GetComponent<Text>("ProgressText");
        m_Slider.gameObject.SetActive(true);

        m_LogoCnGo = opLogicBase.GetGameObject("LogoCN");
        m_LogoEnGo = opLogicBase.GetGameObject("LogoEN");

        if (m_Renders == null)
        {
            // Gathered only once; the null check stops later Init calls from collecting the
            // renderers again.
            m_Renders = DisplayObject.transform.GetComponentsInChildren<SpriteRenderer>();
        }
    }

    public override void Open(object[] args = null)
    {
        if (args == null)
        {
            Singleton<LogMgr>.Instance.LogError("场景加载界面必须提供参数！");
        }

        // Per-open state is reset so the same panel can serve another load.
        m_IsComplete = false;

        LoadingPanelArgs arg = (LoadingPanelArgs)args[0];
        m_ProgressHandler = arg.ProgressHandler;
        m_Callback = arg.Callback;

        m_Progress = 0;

        m_LoadingTime = MinLoadTime;
        m_CompleteDelayTime = CompleteDelayTime;

        Singleton<UpdateManager>.Instance.AddHandler(this);
        SetSpriteSort(LayerSort + 1);
        base.Open(args);

        UpdateLogo();
    }

    private void UpdateLogo()
    {
        // CN shows only the CN logo, and any other language shows only the EN logo; logo objects
        // that are missing are skipped.
        switch (LaMgr.LanguageType)
        {
            case LanguageType.CN:
                if (m_LogoCnGo != null)
                {
                    m_LogoCnGo.SetActive(true);
                }
                if (m_LogoEnGo != null)
                {
                    m_LogoEnGo.SetActive(false);
                }
                break;

            default:
                if (m_LogoCnGo != null)
                {
                    m_LogoCnGo.SetActive(false);
                }
                if (m_LogoEnGo != null)
                {
                    m_LogoEnGo.SetActive(true);
                }
                break;
        }
    }

    protected override void SortUpdateHandler()
    {
        SetSpriteSort(LayerSort + 1);
        base.SortUpdateHandler();
    }

    private void SetSpriteSort(int sortingOrder)
    {
        if (m_Renders != null)
        {
            for (int i = 0; i < m_Renders.Length; i++)
            {
                m_Renders[i].sortingOrder = sortingOrder;
            }
        }

        // The info canvas sits one above the sprites so the text and slider draw over them.
        m_InfosCanvas.sortingLayerName = "UI";
        m_InfosCanvas.sortingOrder = sortingOrder + 1;
    }

    public void OnLateUpdate(float deltaTime)
    {
        // Completion is handled on the frame after the flag is set; the callback field is cleared
        // before the call, so the callback runs only once.
        if (m_IsComplete)
        {
            Singleton<UpdateManager>.Instance.RemoveHandler(this);

            if (m_Callback != null)
            {
                Action cb = m_Callback;
                m_Callback = null;
                cb();
            }
        }
        else
        {
            // Full speed adds 0.85 of elapsed seconds. Until real progress is 1 and MinLoadTime
            // has elapsed, the step shrinks with the distance to 0.85: at progress 0.35 and
            // deltaTime 0.1, left is 0.5 and the step is 0.1 × 0.5 × 0.3 = 0.015, so the bar slows
            // toward 0.85 and stops there.
            float boost = deltaTime * 0.85f;
            m_LoadingTime -= deltaTime;
            if (m_ProgressHandler.Progress >= 1.0f && m_LoadingTime < 0)
            {
                // 已完成加载
            }
            else
            {
                float left = Mathf.Clamp(0.85f - m_Progress, 0, 1);
                boost = Mathf.Clamp(deltaTime * (left * FakerSpeed), 0, boost);
            }

            if (m_Progress < 1)
            {
                m_Progress += boost;
                m_Progress = Mathf.Clamp(m_Progress, 0, 1);
                m_ProgressText.text = Mathf.RoundToInt(m_Progress * 100f) + "%";
                m_Slider.value = m_Progress;
            }

            // At 100% the hold timer runs down; once it passes zero after CompleteDelayTime, the
            // complete flag is set.
            if (m_Progress >= 1.0f)
            {
                m_CompleteDelayTime -= deltaTime;
                if (m_CompleteDelayTime < 0)
                {
                    m_IsComplete = true;
                }
            }
        }
    }

    public override bool IsLockCamera
    {
        get
        {
            return true;
        }
    }

    public override bool IsPauseTime
    {
        get
        {
            return true;
        }
    }
}
