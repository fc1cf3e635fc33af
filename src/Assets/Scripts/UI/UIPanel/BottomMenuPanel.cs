/*
 * Keeps the bottom HUD bar in step with game state. Init looks up its widgets by name. Open paints
 * gold, research, population and explore progress once by calling the change handlers with null,
 * and AddEvent subscribes those same handlers to model events so later changes repaint them. Menu
 * buttons open popup panels; friendship and defense are first gated by an expression from game
 * settings. Explore progress follows one battle parser at a time, held in m_CurTownBattleParser
 * and released on Close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BottomMenuPanel : Panel
{
    private GameObject m_BtnRoot;

    private GameObject m_BuildBtnGo;
    private GameObject m_ResidentBtnGo;
    private GameObject m_DiplomacyBtnGo;
    private GameObject m_DefenseBtnGo;

    private GameObject m_TownBtnGo;
    private GameObject m_SystemBtnGo;

    private GameObject m_TownBattleProgressGo;
    private Text m_TownBattleProgressText;

    private BuildStateInfoSubPanel m_BuildStateInfo;
    private WildWarningSubPanel m_WarningInfo;

    /// <summary>
    /// The battle parser whose ProgressUpdate event this panel is subscribed to, or null when none
    /// is tracked. TownExploreStateUpdateHandler and Close unsubscribe it before it is replaced or
    /// dropped.
    /// </summary>
    private IBattleParser m_CurTownBattleParser;

    private AdvancedText m_GoldText;
    private AdvancedText m_ResearchText;
    private AdvancedText m_PopulationText;
    private GameObject m_PayStoreBtnGo;
    private TooltipBinder m_GoldTip;
    private TooltipBinder m_ResearchTip;


    public override void Init(System.Type uiType)
    {
        base.Init(uiType);

        m_BtnRoot = opLogicBase.GetGameObject("MenuBtns");
        m_BuildBtnGo = opLogicBase.GetGameObject("BuildBtn");
        
        m_ResidentBtnGo = opLogicBase.GetGameObject("ResidentBtn");

        m_DefenseBtnGo = opLogicBase.GetGameObject("DefenseBtn");
        m_DiplomacyBtnGo = opLogicBase.GetGameObject("DiplomacyBtn");

        m_TownBtnGo = opLogicBase.GetGameObject("TownBtn");
        m_SystemBtnGo = opLogicBase.GetGameObject("SystemBtn");

        m_TownBattleProgressGo = opLogicBase.GetGameObject("TownBattleProgress");
        m_TownBattleProgressText = opLogicBase.GetComponent<Text>("TownBattleProgressText");

        m_GoldText = opLogicBase.GetComponent<AdvancedText>("GoldValueText");
        m_ResearchText = opLogicBase.GetComponent<AdvancedText>("ResearchValueText");
        m_PopulationText = opLogicBase.GetComponent<AdvancedText>("ResidentValueText");
        // GoldValueText and ResearchValueText each carry both an AdvancedText and a TooltipBinder,
        // so each name is looked up once per component.
        m_GoldTip = opLogicBase.GetComponent<TooltipBinder>("GoldValueText");
        m_ResearchTip = opLogicBase.GetComponent<TooltipBinder>("ResearchValueText");

        m_PayStoreBtnGo = opLogicBase.GetGameObject("PayStoreBtn");
        // Starts hidden; ShowOperate, called from Open, decides by platform whether it appears.
        m_PayStoreBtnGo.SetActive(false);

        var buildStateTran = opLogicBase.GetGameObject("BuildPreviewInfo");
        // Both sub-panels are built over existing child objects and start hidden. The warning
        // panel is opened in Open and hidden in Close, while InputUpdateHandler shows or hides the
        // build info panel.
        m_BuildStateInfo = new BuildStateInfoSubPanel();
        m_BuildStateInfo.SetDisplayObject(buildStateTran);
        m_BuildStateInfo.Hide();

        var warningTran = opLogicBase.GetGameObject("InvadeWarning");
        m_WarningInfo = new WildWarningSubPanel();
        m_WarningInfo.SetDisplayObject(warningTran);
        m_WarningInfo.Hide();
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // The handlers accept a null sender and read straight from the models, so calling them
        // here fills the labels with current values before any change event arrives.
        GoldChangeHandler(null);
        ResearchChangeHandler(null);
        ResidentChangeHandler(null);
        ResidentMaxChangeHandler(null);

        // If an explore is already running when the panel opens, this subscribes to its parser and
        // shows the progress bar at once.
        TownExploreStateUpdateHandler(null);

        m_WarningInfo.Open();

        ShowOperate();

        Model<GuideModel, GuideModelEventType>.Instance.UpdateAtNextFrame();
    }

    public void ShowOperate()
    {
        m_BtnRoot.SetActive(true);

        // Chinese-region and PC builds hide the pay store button. The overseas platforms and any
        // platform value not listed show it.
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
    }


    public void HideOperate()
    {
        m_BtnRoot.SetActive(false);
        m_PayStoreBtnGo.SetActive(false);
    }


    public void InputUpdateHandler(IEventListener<InputEventType> target, object args = null)
    {
        // On every InputEventType.Update, any input mode other than InputType.Common shows the
        // build state info panel, and Common hides it.
        if (Singleton<InputManager>.Instance.Type != InputType.Common)
        {
            m_BuildStateInfo.Open();
        }
        else
        {
            m_BuildStateInfo.Hide();
        }
    }

    protected override void AddEvent()
    {
        // Each handler attached here has a matching detach in RemoveEvent, and the two lists must
        // stay paired. A listener added without its removal stays live after the panel closes.
        UIEventListener.Get(m_BuildBtnGo, "Click_MapDown").onClick = ClickBuildBtnHandler;
        UIEventListener.Get(m_ResidentBtnGo, "Click_MapDown").onClick = ClickResidentBtnHandler;
        UIEventListener.Get(m_TownBtnGo, "Click_MapDown").onClick = ClickTownInfoBtnHandler;
        UIEventListener.Get(m_DefenseBtnGo, "Click_MapDown").onClick = ClickDefenseBtnHandler;
        UIEventListener.Get(m_DiplomacyBtnGo, "Click_MapDown").onClick = ClickFriendshipBtnHandler;
        UIEventListener.Get(m_SystemBtnGo, "Click_MapDown").onClick = ClickSystemBtnHandler;
        UIEventListener.Get(m_PayStoreBtnGo, "Click_MapDown").onClick = ClickPayStoreBtnHandler;

        Model<WalletModel, WalletModelEvent>.Instance.AddEventListener(WalletModelEvent.GoldUpdate, GoldChangeHandler);
        Model<WalletModel, WalletModelEvent>.Instance.AddEventListener(WalletModelEvent.ResearchUpdate, ResearchChangeHandler);
        Model<RiskerModel, RiskerModelEvent>.Instance.AddEventListener(RiskerModelEvent.ResidentAmountUpdate, ResidentChangeHandler);

        // The population label includes ResidentMax, so a map part change also rebuilds it. The
        // values are still read from RiskerModel.
        Model<MapModel, MapModelEventType>.Instance.AddEventListener(MapModelEventType.MapPartChange, ResidentMaxChangeHandler);
        // Explore start and complete share one handler, which asks VisitorModel whether any battle
        // parser is running.
        Model<VisitorModel, VisitorModelEventType>.Instance.AddEventListener(VisitorModelEventType.ExploreStart, TownExploreStateUpdateHandler);
        Model<VisitorModel, VisitorModelEventType>.Instance.AddEventListener(VisitorModelEventType.ExploreComplete, TownExploreStateUpdateHandler);

        Singleton<InputManager>.Instance.AddEventListener(InputEventType.Update, InputUpdateHandler);
    }


    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_BuildBtnGo, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_ResidentBtnGo, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_TownBtnGo, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_DefenseBtnGo, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_DiplomacyBtnGo, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_SystemBtnGo, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_PayStoreBtnGo, "Click_MapDown").onClick = null;

        Model<WalletModel, WalletModelEvent>.Instance.RemoveEventListener(WalletModelEvent.GoldUpdate, GoldChangeHandler);
        Model<WalletModel, WalletModelEvent>.Instance.RemoveEventListener(WalletModelEvent.ResearchUpdate, ResearchChangeHandler);
        Model<RiskerModel, RiskerModelEvent>.Instance.RemoveEventListener(RiskerModelEvent.ResidentAmountUpdate, ResidentChangeHandler);

        Model<MapModel, MapModelEventType>.Instance.RemoveEventListener(MapModelEventType.MapPartChange, ResidentMaxChangeHandler);
        Model<VisitorModel, VisitorModelEventType>.Instance.RemoveEventListener(VisitorModelEventType.ExploreStart, TownExploreStateUpdateHandler);
        Model<VisitorModel, VisitorModelEventType>.Instance.RemoveEventListener(VisitorModelEventType.ExploreComplete, TownExploreStateUpdateHandler);
        Singleton<InputManager>.Instance.RemoveEventListener(InputEventType.Update, InputUpdateHandler);

        base.RemoveEvent();
    }

    private void ClickBuildBtnHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Open(typeof(BuildPreviewPanel), LayerType.PopPanel);
    }

    private void ClickResidentBtnHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Open(typeof(ResidentPanel), LayerType.PopPanel);
    }

    private void ClickTownInfoBtnHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Open(typeof(TownInfoPanel), LayerType.PopPanel);
    }

    private void ClickFriendshipBtnHandler(PointerEventData eData)
    {
        // A null Content means there is no condition, so the panel opens. Otherwise the expression
        // is run and its result must be a bool; false shows the locked-feature popup instead.
        var lo = Common.GameSettingLO.Get("User_FriendshipUnlock");
        if (lo.Content != null && !(bool)Singleton<ExpressionManager>.Instance.Run(lo.Content))
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_FeatureIsLock"));
        }
        else
        {
            Singleton<UIManager>.Instance.Open(typeof(FriendshipPanel), LayerType.PopPanel);
        }
    }

    private void ClickDefenseBtnHandler(PointerEventData eData)
    {
        // Same gate as the friendship button, driven by the User_DefenseUnlock setting.
        var lo = Common.GameSettingLO.Get("User_DefenseUnlock");
        if (lo.Content != null && !(bool)Singleton<ExpressionManager>.Instance.Run(lo.Content))
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_FeatureIsLock"));
        }
        else
        {
            Singleton<UIManager>.Instance.Open(typeof(DefenseUpgradePanel), LayerType.PopPanel);
        }
    }

    private void ClickSystemBtnHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Open(typeof(SettingPanel), LayerType.PopPanel);
    }

    private void ClickPayStoreBtnHandler(PointerEventData eData)
    {
        // If PayModel is not initialised, a loading mask is shown and Init starts with
        // PayInitializedHandler as its callback. The store panel opens only from the initialised
        // branch.
        if (!Model<PayModel, BaseModelEvent>.Instance.IsInit)
        {
            Singleton<UIManager>.Instance.Open(typeof(LoadingMaskPanel), LayerType.Loading, LaMgr.GetLa("Loading_VerifyPayStoreDesc"));
            Model<PayModel, BaseModelEvent>.Instance.Init(PayInitializedHandler);
        }
        else
        {
            Singleton<UIManager>.Instance.Open(typeof(PayStorePanel), LayerType.PopPanel);
        }
    }

    private void PayInitializedHandler(bool result)
    {
        // The mask is closed whatever the result, and a failure does nothing more. On success the
        // click handler runs again with a null event: it opens the store if IsInit now reports
        // true, or starts Init again otherwise.
        Singleton<UIManager>.Instance.Close(typeof(LoadingMaskPanel), false);
        if (result)
        {
            ClickPayStoreBtnHandler(null);
        }
    }
    private void GoldChangeHandler(IEventListener<WalletModelEvent> target, object args = null)
    {
        var money = Model<WalletModel, WalletModelEvent>.Instance.Gold;
        // Negative values turn red-orange (1, 0.1, 0) instead of white. The label is formatted by
        // StringUtils.GetSimpleValue, while the tooltip keeps the plain ToString value.
        var moneyColor = money >= 0 ? Color.white : new Color(1, 0.1f, 0);
        m_GoldText.text = StringUtils.GetSimpleValue(money, false, true);
        m_GoldText.color = moneyColor;
        m_GoldTip.Tooltip = money.ToString();
    }

    private void ResearchChangeHandler(IEventListener<WalletModelEvent> target, object args = null)
    {
        var research = Model<WalletModel, WalletModelEvent>.Instance.Research;
        var researchColor = research >= 0 ? Color.white : new Color(1, 0.1f, 0);
        m_ResearchText.text = StringUtils.GetSimpleValue(research, false, true);
        m_ResearchText.color = researchColor;
        m_ResearchTip.Tooltip = research.ToString();
    }

    private void ResidentChangeHandler(IEventListener<RiskerModelEvent> target, object args = null)
    {
        // Builds "amount/max" text; for example, an amount of 12 and a max of 20 gives "12/20".
        m_PopulationText.text = Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + "/" + Model<RiskerModel, RiskerModelEvent>.Instance.ResidentMax;
    }

    private void ResidentMaxChangeHandler(IEventListener<MapModelEventType> target, object args = null)
    {
        m_PopulationText.text = Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + "/" + Model<RiskerModel, RiskerModelEvent>.Instance.ResidentMax;
    }

    private void TownExploreStateUpdateHandler(IEventListener<VisitorModelEventType> target, object args = null)
    {
        var parser = Model<VisitorModel, VisitorModelEventType>.Instance.GetAnyBattleParser();
        
        // A running parser becomes the tracked one: a different previous parser is unsubscribed
        // first, the bar is shown, and the label is filled at once. With none running, the bar is
        // hidden and any tracked parser is unsubscribed and cleared.
        if (parser != null)
        {
            if (m_CurTownBattleParser != null && m_CurTownBattleParser != parser)
            {
                m_CurTownBattleParser.RemoveEventListener(BattleEventType.ProgressUpdate, TownExploreProgressUpdateHandler);
            }
            m_TownBattleProgressGo.SetActive(true);
            m_CurTownBattleParser = parser;
            m_CurTownBattleParser.AddEventListener(BattleEventType.ProgressUpdate, TownExploreProgressUpdateHandler);
            TownExploreProgressUpdateHandler(null);
        }
        else
        {
            m_TownBattleProgressGo.SetActive(false);
            if (m_CurTownBattleParser != null)
            {
                m_CurTownBattleParser.RemoveEventListener(BattleEventType.ProgressUpdate, TownExploreProgressUpdateHandler);
                m_CurTownBattleParser = null;
            }
        }
    }

    private void TownExploreProgressUpdateHandler(IEventListener<BattleEventType> target, object args = null)
    {
        if (m_CurTownBattleParser != null)
        {
            // Progress is scaled by 100 and floored; for example, 0.456 becomes 45.6, which shows
            // as "45%". Nothing happens when no parser is tracked.
            var progress = m_CurTownBattleParser.Progress * 100;
            m_TownBattleProgressText.text = Mathf.FloorToInt(progress) + "%";
        }
    }

    public override void Close(bool isDestroy)
    {
        // The parser subscription is outside AddEvent/RemoveEvent, so Close drops it here. The
        // next Open subscribes again through TownExploreStateUpdateHandler.
        base.Close(isDestroy);
        m_WarningInfo.Hide();
        if (m_CurTownBattleParser != null)
        {
            m_CurTownBattleParser.RemoveEventListener(BattleEventType.ProgressUpdate, TownExploreProgressUpdateHandler);
            m_CurTownBattleParser = null;
        }
    }

}
