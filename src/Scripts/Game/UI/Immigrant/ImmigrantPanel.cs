/*
 * Lists the current immigrants and offers a refresh of the list. Open and every ImmigrantsUpdate
 * event rebuild the scroll view with one ImmigrantActorSubPanel per immigrant, or show the
 * countdown sub panel when the list is empty. On PC a refresh costs gold after a confirmation
 * dialog. On other platforms it needs a cached rewarded video unless the SkipAd purchase exists,
 * and the ad image or a loading indicator shows which state applies. Both paths end in
 * RiskerModel.OnceRefreshImmigrant.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common;

public class ImmigrantPanel : Panel {
    private static readonly Color GoldNormalColor = new Color(1f, 0.866f, 0f);
    private static readonly Color GoldNotEnoughColor = new Color(1f, 0.1f, 0f);

    private GameObject m_RefreshBtn;
    private GameObject m_AdvertisingImage;
    private GameObject m_GoldInfoGo;
    private AdvancedText m_GoldValueText;
    private AdvancedText m_RefreshBtnText;
    private GameObject m_LoadingGo;
    private GameObject m_CloseBtn;
    private GameObject m_CloseBg;
    private ImmigrantCoolTimeSubPanel m_NextRefreshTimeSubPanel;
    private ScrollView<ImmigrantActorSubPanel> m_ScrollView;

    public override void Init(System.Type uiType) {
        base.Init(uiType);
        m_RefreshBtn = opLogicBase.GetGameObject("RefreshBtn");
        m_RefreshBtnText = opLogicBase.GetComponent<AdvancedText>("RefreshBtnText");
        m_AdvertisingImage = opLogicBase.GetGameObject("AdvertisingImage");
        m_GoldInfoGo = opLogicBase.GetGameObject("RefreshGoldInfo");
        m_LoadingGo = opLogicBase.GetGameObject("LoadingGo");
        m_GoldValueText = opLogicBase.GetComponent<AdvancedText>("RefreshGoldValueText");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");

        var scrollView = opLogicBase.GetComponent<ScrollRect>("ScrollView");
        var template = opLogicBase.GetGameObject("ActorItem");
        template.gameObject.SetActive(false);
        m_ScrollView = new ScrollView<ImmigrantActorSubPanel>();
        m_ScrollView.Init(scrollView, template, null, -1);

        // The countdown sub panel reuses the EmptyDesc object and starts hidden; Refresh shows it
        // only when there are no immigrants.
        var emptyDesc = opLogicBase.GetGameObject("EmptyDesc");
        m_NextRefreshTimeSubPanel = new ImmigrantCoolTimeSubPanel();
        m_NextRefreshTimeSubPanel.SetDisplayObject(emptyDesc);
        m_NextRefreshTimeSubPanel.Hide();
    }

    public override void Open(object[] args = null) {
        // Fills the content before base.Open, so the items already exist during the base open.
        Refresh();
        base.Open(args);
    }

    private void Refresh() {
        // Clears first so repeated refreshes do not pile up items. Each element gets the immigrant
        // id, the "UI" sorting layer and LayerSort + 1, matching the three arguments
        // ImmigrantActorSubPanel.Open casts, so actor skins sort one above this panel.
        m_ScrollView.Clear();
        var immigrantList = Model<RiskerModel, RiskerModelEvent>.Instance.GetImmigrantList();
        if (immigrantList.Count > 0) {
            m_NextRefreshTimeSubPanel.Hide();
            m_ScrollView.GameObject.SetActive(true);
            for (int i = 0, count = immigrantList.Count; i < count; i++) {
                var immigrantVo = immigrantList[i];
                m_ScrollView.AddElm(immigrantVo.Id, "UI", LayerSort + 1);
            }
        }
        else {
            m_NextRefreshTimeSubPanel.Show();
            m_ScrollView.GameObject.SetActive(false);
        }

        // On PC the refresh cost in gold is shown, taken from the next recruit's cost row
        // (ResidentAmount + 1).
        if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC) {
            m_AdvertisingImage.SetActive(false);
            m_GoldInfoGo.SetActive(true);
            m_LoadingGo.SetActive(false);
            var recruitCostConfigLO = Actor.RecruitCostConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + 1);
            if (recruitCostConfigLO != null)
            {
                m_GoldValueText.text = StringUtils.GetSimpleValue(recruitCostConfigLO.RefreshCost);
            }
        }
        else {
            // On other platforms the ad image appears only when a refresh video is cached;
            // otherwise the panel shows loading, asks the ad model to preload and waits for the
            // Cached event.
            if (Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.RefreshResident)) {
                m_AdvertisingImage.SetActive(true);
                m_LoadingGo.SetActive(false);
            }
            else {
                Model<AdModel, AdModelEventType>.Instance.AddEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
                Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
                m_AdvertisingImage.SetActive(false);
                m_LoadingGo.SetActive(true);
            }

            m_GoldInfoGo.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on each Cached event and switches between the ad image and the loading indicator,
    /// depending on whether the refresh video is now available.
    /// </summary>
    private void VideoCacheCompleteHandler(IEventListener<AdModelEventType> target, object args) {
        if (Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.RefreshResident)) {
            m_AdvertisingImage.SetActive(true);
            m_LoadingGo.SetActive(false);
        }
        else {
            m_AdvertisingImage.SetActive(false);
            m_LoadingGo.SetActive(true);
        }
    }

    /// <summary>
    /// Reapplies LayerSort + 1 to every listed card so each actor skin keeps sorting just above
    /// this panel after its order changes.
    /// </summary>
    protected override void SortUpdateHandler() {
        base.SortUpdateHandler();

        if (m_ScrollView.Count > 0) {
            for (int i = m_ScrollView.Count, k = 0; k < i; k++) {
                m_ScrollView.GetElm(k).SetSortLayer("UI", LayerSort + 1);
            }
        }
    }

    /// <summary>
    /// Any immigrant change, such as an accept or a refresh, rebuilds the whole list.
    /// </summary>
    private void ImmigrantUpdateHandler(IEventListener<RiskerModelEvent> target, object args = null) {
        Refresh();
    }

    /// <summary>
    /// This handler is only registered on PC. It colours the refresh price red when the price
    /// exceeds current gold; with no cost row nothing changes.
    /// </summary>
    private void GoldUpdateHandler(IEventListener<WalletModelEvent> target, object args = null) {
        var recruitCostConfigLO = Actor.RecruitCostConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + 1);
        if (recruitCostConfigLO == null) {
            return;
        }

        var refreshResidentCost = recruitCostConfigLO.RefreshCost;
        if (refreshResidentCost > Model<WalletModel, WalletModelEvent>.Instance.Gold) {
            m_GoldValueText.color = GoldNotEnoughColor;
        }
        else {
            m_GoldValueText.color = GoldNormalColor;
        }
    }

    protected override void AddEvent() {
        base.AddEvent();

        Model<RiskerModel, RiskerModelEvent>.Instance.AddEventListener(RiskerModelEvent.ImmigrantsUpdate, ImmigrantUpdateHandler);
        // Gold changes only matter on PC, where the refresh is paid in gold.
        if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC) {
            Model<WalletModel, WalletModelEvent>.Instance.AddEventListener(WalletModelEvent.GoldUpdate, GoldUpdateHandler);
        }

        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_RefreshBtn.gameObject, "Click_MapDown").onClick = RefreshClickHandler;
    }

    protected override void RemoveEvent() {
        Model<RiskerModel, RiskerModelEvent>.Instance.RemoveEventListener(RiskerModelEvent.ImmigrantsUpdate, ImmigrantUpdateHandler);
        Model<WalletModel, WalletModelEvent>.Instance.RemoveEventListener(WalletModelEvent.GoldUpdate, GoldUpdateHandler);
        Model<AdModel, AdModelEventType>.Instance.RemoveEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_RefreshBtn.gameObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    private void CloseClickHandler(PointerEventData eData) {
        Singleton<UIManager>.Instance.Close(this.GetType());
    }

    /// <summary>
    /// On PC it stops with a message when gold is short; otherwise it asks for confirmation with
    /// the cost put in place of %value%, and payment happens in AlertSureHandler. On other
    /// platforms a SkipAd purchase refreshes at once. Without a cached video, the click only starts
    /// a preload, so the player must click again after caching.
    /// </summary>
    private void RefreshClickHandler(PointerEventData eData) {
        if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC) {
            var recruitCostConfigLO = Actor.RecruitCostConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + 1);
            if (recruitCostConfigLO == null) {
                return;
            }

            if (recruitCostConfigLO.RefreshCost > Model<WalletModel, WalletModelEvent>.Instance.Gold) {
                Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }

            var content = LaMgr.GetLa("Immigrant_Alert_PayRefresh");
            content = StringUtils.ReplaceStr(content, "%value%", StringUtils.GetSimpleValue(recruitCostConfigLO.RefreshCost));
            AlertPanel.Alert(AlertPanelType.YesOrNo, content, TextAnchor.MiddleCenter).AddSureHandler(AlertSureHandler);
        }
        else {
            if (Model<UserModel, UserModelEventType>.Instance.HasPayInfo(PayItemType.SkipAd)) {
                Model<RiskerModel, RiskerModelEvent>.Instance.OnceRefreshImmigrant();
            }
            else {
                if (!Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.RefreshResident)) {
                    //重新缓存视频
                    Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
                    return;
                }

                Model<AdModel, AdModelEventType>.Instance.PlayVideo(AdvertisingCallback, AdStageType.RefreshResident);
            }
        }
    }

    /// <summary>
    /// Gold is checked again because it may have changed while the dialog was open. The spend is
    /// logged and deducted before AdvertisingCallback(true) reuses the same success path as a
    /// finished video.
    /// </summary>
    private void AlertSureHandler(object[] args) {
        if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC) {
            var recruitCostConfigLO = Actor.RecruitCostConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount + 1);
            if (recruitCostConfigLO.RefreshCost > Model<WalletModel, WalletModelEvent>.Instance.Gold) {
                Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }
            
            Model<UserModel, UserModelEventType>.Instance.AddOtherCostLog(-recruitCostConfigLO.RefreshCost);
            
            Model<WalletModel, WalletModelEvent>.Instance.Gold -= recruitCostConfigLO.RefreshCost;

            AdvertisingCallback(true);
        }
        else {
            //播放视频
            Model<AdModel, AdModelEventType>.Instance.PlayVideo(AdvertisingCallback, AdStageType.RefreshResident);
        }
    }

    /// <summary>
    /// Shared by the video callback and the gold payment; only a true result refreshes the
    /// immigrants.
    /// </summary>
    private void AdvertisingCallback(bool result, object args = null) {
        if (result) {
            Model<RiskerModel, RiskerModelEvent>.Instance.OnceRefreshImmigrant();
        }
    }

    protected override void CloseAnimationDoneHandler() {
        // Hiding the countdown panel also removes it from UpdateManager, and the list is cleared
        // so the next Open starts empty.
        m_NextRefreshTimeSubPanel.Hide();
        m_ScrollView.Clear();
        base.CloseAnimationDoneHandler();
    }
}
