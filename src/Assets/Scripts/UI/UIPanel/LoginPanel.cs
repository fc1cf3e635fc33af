/*
 * Drives the title screen. Init caches its buttons, logos and every child SpriteRenderer. Open
 * enables the load and honor-hall buttons only when save files or records exist, picks the logo by
 * language and shows the pay store by platform. The sprites and the info canvas are sorted just
 * above the panel's LayerSort, both on Open and whenever the sort changes. AddEvent repeats the
 * file and record checks, so greyed-out buttons get no click handler.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoginPanel : Panel
{
    public override bool IsLockCamera{ get{ return true;} }

    public override bool IsPauseTime{get{ return true;}}

    static readonly Vector2 BgImageSize = new Vector2(1366, 768);

    private Canvas m_InfoCanvas;
    private GameButton m_NewGameBtn;
    private BtnGrayFx m_NewGameBtnGrayFx;
    private GameButton m_LoadGameBtn;
    private BtnGrayFx m_LoadGameBtnGrayFx;
    private GameButton m_HonorHallBtn;
    private BtnGrayFx m_HonorHallBtnGrayFx;
    private GameObject m_PayStoreBtnGo;
    private GameButton m_SettingBtn;
    private BtnGrayFx m_SettingBtnGrayFx;
    /// <summary>
    /// Every SpriteRenderer under the display object, gathered once in Init; SetSpriteSort rewrites
    /// their sorting order.
    /// </summary>
    private SpriteRenderer[] m_Renders;
    private GameObject m_LogoCnGo;
    private GameObject m_LogoEnGo;
    private Text m_VerstionText;

    public override void Init(System.Type uiType)
    {
        base.Init(uiType);
        m_InfoCanvas = opLogicBase.GetComponent<Canvas>("Infos");
        m_NewGameBtn = opLogicBase.GetComponent<GameButton>("NewGameBtn");
        m_NewGameBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("NewGameBtn");
        m_LoadGameBtn = opLogicBase.GetComponent<GameButton>("LoadGameBtn");
        m_LoadGameBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("LoadGameBtn");
        m_HonorHallBtn = opLogicBase.GetComponent<GameButton>("HonorHallsBtn");
        m_HonorHallBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("HonorHallsBtn");
        m_SettingBtn = opLogicBase.GetComponent<GameButton>("SettingBtn");
        m_SettingBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("SettingBtn");
        m_LogoCnGo = opLogicBase.GetGameObject("LogoCN");
        m_LogoEnGo = opLogicBase.GetGameObject("LogoEN");
        m_PayStoreBtnGo = opLogicBase.GetGameObject("PayStoreBtn");
        m_PayStoreBtnGo.SetActive(false);
        m_VerstionText = opLogicBase.GetComponent<Text>("VersionsText");

        // The null check stops a repeated Init from scanning the hierarchy again.
        if (m_Renders == null)
        {
            m_Renders = DisplayObject.transform.GetComponentsInChildren<SpriteRenderer>();
        }
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // With save files present, the load button is enabled and its grey effect is off; with
        // none, the button is disabled and greyed. The honor hall button below follows the same
        // rule using records.
        if (Singleton<UserCacheMananger>.Instance.HasAnyFile())
        {
            m_LoadGameBtnGrayFx.enabled = false;
            m_LoadGameBtn.enabled = true;
        }
        else
        {
            m_LoadGameBtnGrayFx.enabled = true;
            m_LoadGameBtn.enabled = false;
        }

        if(Singleton<UserCacheMananger>.Instance.HasAnyRecord())
        {
            m_HonorHallBtnGrayFx.enabled = false;
            m_HonorHallBtn.enabled = true;
        }
        else
        {
            m_HonorHallBtnGrayFx.enabled = true;
            m_HonorHallBtn.enabled = false;
        }

        // Chinese-region and PC builds hide the pay store button. Overseas and unlisted platforms
        // show it.
        switch (Model<UserModel, UserModelEventType>.Instance.AppPlatformType)
        {
            case AppPlatformType.Android_CN:
            case AppPlatformType.IOS_CN:
            case AppPlatformType.PC:
            {
                m_PayStoreBtnGo.SetActive(false);
                break;
            }
            case AppPlatformType.Android_OA:
            case AppPlatformType.IOS_OA:
            default:
            {
                m_PayStoreBtnGo.SetActive(true);
                break;
            }
        }

        SetSpriteSort(LayerSort + 1);

        // The version label reads "Beta", then the application version, then the platform enum
        // name in parentheses.
        m_VerstionText.text = string.Format("Beta {0}({1})", Application.version, Model<UserModel, UserModelEventType>.Instance.AppPlatformType);

        UpdateLogo();

        // The advertising identifier is requested asynchronously. Only a warning log is written
        // from it, together with the tracking flag and any error text.
        Application.RequestAdvertisingIdentifierAsync(
            (string advertisingId, bool trackingEnabled, string error) =>
        {
            Singleton<LogMgr>.Instance.LogWarning(new object[] { "advertisingId " + advertisingId + " " + trackingEnabled + " " + error});
        });
    }

    private void UpdateLogo()
    {
        LanguageType lang = LaMgr.LanguageType;
        // Only LanguageType.CN shows the Chinese logo; every other language shows the English one.
        // Either logo object may be absent, hence the null checks.
        if( lang == LanguageType.CN )
        {
            if (m_LogoCnGo != null)
            {
                m_LogoCnGo.SetActive(true);
            }

            if (m_LogoEnGo != null)
            {
                m_LogoEnGo.SetActive(false);
            }
        }
        else
        {
            if (m_LogoCnGo != null)
            {
                m_LogoCnGo.SetActive(false);
            }

            if (m_LogoEnGo != null)
            {
                m_LogoEnGo.SetActive(true);
            }
        }
    }

    #region Login Logic

    private void LoginGooglePlay()
    {
    }

    #endregion

    #region Pay Logic

    private void InitPayModel()
    {
        Model<PayModel, BaseModelEvent>.Instance.Init(null);
    }
    #endregion

    /// <summary>
    /// Sprites take the given order, and the info canvas moves to the "UI" sorting layer at one
    /// higher so it draws above them. For example, a LayerSort of 10 gives sprites 11 and the
    /// canvas 12.
    /// </summary>
    private void SetSpriteSort(int sortingOrder)
    {
        if (m_Renders != null)
        {
            for (int i = 0; i < m_Renders.Length; i++)
            {
                m_Renders[i].sortingOrder = sortingOrder;
            }
        }

        m_InfoCanvas.sortingLayerName = "UI";
        m_InfoCanvas.sortingOrder = sortingOrder + 1;
    }

    protected override void SortUpdateHandler()
    {
        // Re-applies the offset whenever the panel's sort changes, so the sprites and canvas
        // follow LayerSort.
        SetSpriteSort(LayerSort + 1);
        base.SortUpdateHandler();
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_NewGameBtn.gameObject, "Click_MapDown").onClick = NewGameClickHandler;
        UIEventListener.Get(m_SettingBtn.gameObject, "Click_MapDown").onClick = SettingBtnClickHandler;
        UIEventListener.Get(m_PayStoreBtnGo, "Click_MapDown").onClick = ClickPayStoreBtnHandler;

        // Mirrors the checks in Open: without save files or records, the load and honor hall
        // buttons get no click handler.
        if (Singleton<UserCacheMananger>.Instance.HasAnyFile())
        {
            UIEventListener.Get(m_LoadGameBtn.gameObject, "Click_MapDown").onClick = LoadGameBtnClickHandler;
        }

        if (Singleton<UserCacheMananger>.Instance.HasAnyRecord())
        {
            UIEventListener.Get(m_HonorHallBtn.gameObject, "Click_MapDown").onClick = HonorHallBtnClickHandler;
        }

    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_NewGameBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_SettingBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_LoadGameBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_HonorHallBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_PayStoreBtnGo.gameObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    private void ClickPayStoreBtnHandler(PointerEventData eData)
    {
        // If PayModel is not initialised, a loading mask is shown and Init runs with
        // ClickPayInitializedHandler. That callback closes the mask and, on success, re-enters
        // this handler.
        if (!Model<PayModel, BaseModelEvent>.Instance.IsInit)
        {
            Singleton<UIManager>.Instance.Open(typeof(LoadingMaskPanel), LayerType.Loading, LaMgr.GetLa("Loading_VerifyPayStoreDesc"));
            Model<PayModel, BaseModelEvent>.Instance.Init(ClickPayInitializedHandler);
        }
        else
        {
            Singleton<UIManager>.Instance.Open(typeof(PayStorePanel), LayerType.PopPanel);
        }
    }

    private void ClickPayInitializedHandler(bool result)
    {
        Singleton<UIManager>.Instance.Close(typeof(LoadingMaskPanel), false);
        if (result)
        {
            ClickPayStoreBtnHandler(null);
        }
    }

    private void NewGameClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Open(typeof(GameStartPanel), LayerType.PopPanel);
    }

    private void LoadGameBtnClickHandler(PointerEventData pData)
    {
        // Opens the file panel in load mode, passing UserFilePanelType.Load as its argument
        // instead of a layer.
        Singleton<UIManager>.Instance.Open(typeof(UserFilePanel), new object[] { UserFilePanelType.Load });
    }

    private void HonorHallBtnClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Open(typeof(HonorHallPanel), LayerType.PopPanel);
    }
    private void SettingBtnClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Open(typeof(SettingPanel), LayerType.PopPanel);
    }


}
