/*
 * Shows the daily supply offer as a letter and lets the player claim it either plainly or, after
 * watching a rewarded video, at three times the gold. Open reads the push reward id from args[0]
 * and fills the gold amounts from the explore rule. It then sets the video button to one of three
 * states: free-ad text, ready with a cached ad, or loading while a preload runs and the AdModel
 * Cached event is listened to. Both claim paths pass the stored id and a multiplier to
 * PushRewardModel.WriteRewards, then close the panel through UIManager.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Map;

public class DailySupplyPanel : Panel
{
    private Text m_InfoText;
    private GameButton m_SureBtnGo;
    private GameButton m_VideoBtnGo;
    private GameObject m_VideoImageGo;
    private GameObject m_LoadingGo;
    private Text m_NormalGoldText;
    private Text m_VideoGoldText;
    private Text m_VideoBtnText;
    private Text m_LetterToText;
    private Text m_LetterContentText;
    private Text m_LetterSignatureText;

    private GameObject m_BlackBg;
    private GameObject m_CloseBtn;

    /// <summary>
    /// Push reward id passed as the first Open argument; both claim paths write rewards against
    /// this id.
    /// </summary>
    private int m_PushRewardId;

    /// <summary>
    /// Reward multiplier for the video path, used both for the displayed gold and for the
    /// WriteRewards factor; the plain path uses 1.
    /// </summary>
    private const float VideoFactor = 3f;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_InfoText = opLogicBase.GetComponent<Text>("InfoText");
        m_SureBtnGo = opLogicBase.GetComponent<GameButton>("SureBtn");
        m_VideoBtnGo = opLogicBase.GetComponent<GameButton>("VideoBtn");
        m_NormalGoldText = opLogicBase.GetComponent<Text>("NormalGoldText");
        m_VideoGoldText = opLogicBase.GetComponent<Text>("VideoGoldText");
        m_VideoBtnText = opLogicBase.GetComponent<Text>("VideoBtnText");
        m_LetterToText = opLogicBase.GetComponent<Text>("ToUserText");
        m_LetterContentText = opLogicBase.GetComponent<Text>("ContentText");
        m_LetterSignatureText = opLogicBase.GetComponent<Text>("SignatureText");
        m_LoadingGo = opLogicBase.GetGameObject("LoadingGo");
        m_VideoImageGo = opLogicBase.GetGameObject("VideoImage");
        m_BlackBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
    }

    public override void Open(object[] args = null)
    {
        // Read before base.Open so the id is set before any later step or click handler runs; Open
        // expects args to hold a boxed int at index 0.
        m_PushRewardId = (int)args[0];

        base.Open(args);

        ExploreRuleLO ruleLO = Model<ExploreModel, ExploreModelEventType>.Instance.GetExploreRuleLo();
        m_NormalGoldText.text = StringUtils.GetSimpleValue(ruleLO.DailySupplyGold);
        // Example: DailySupplyGold 125 gives 375 here; FloorToInt drops any fraction left by the
        // float multiply.
        m_VideoGoldText.text = StringUtils.GetSimpleValue(Mathf.FloorToInt(ruleLO.DailySupplyGold * VideoFactor));

        string letterToText = LaMgr.GetLa("DailySupplyLetterTo");
        // Swaps the %town% placeholder in the localized greeting for the colored town name.
        letterToText = letterToText.Replace("%town%", GameUtils.GetTownColorName());
        m_LetterToText.text = letterToText;
        m_LetterContentText.text = LaMgr.GetLa("DailySupplyLetterContent");
        m_LetterSignatureText.text = LaMgr.GetLa("DailySupplyLetterSignature");

        // Free-ad stage or a bought skip-ad item: the button is shown as ready at once, and the
        // early return skips the cache check and the Cached listener.
        if (Model<UserModel, UserModelEventType>.Instance.IsFreeAd(AdStageType.DailySupplyReward) || Model<UserModel, UserModelEventType>.Instance.HasPayInfo(PayItemType.SkipAd))
        {
            m_VideoImageGo.SetActive(true);
            m_LoadingGo.SetActive(false);
            m_VideoBtnText.text = LaMgr.GetLa("AlertPanel_FreeAdBtnText");
            return;
        }
        else
        {
            m_VideoBtnText.text = LaMgr.GetLa("DailySupplyPanel_VideoBtnText");
        }

        if (Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.DailySupplyReward))
        {
            m_VideoImageGo.SetActive(true);
            m_LoadingGo.SetActive(false);
        }
        else
        {
            // With no cached ad, the loading indicator shows until the Cached event fires and
            // VideoCacheCompleteHandler re-checks the cache.
            Model<AdModel, AdModelEventType>.Instance.PreLoadAd(); //如果没缓存则开始加载
            m_VideoImageGo.SetActive(false);
            m_LoadingGo.SetActive(true);
            Model<AdModel, AdModelEventType>.Instance.AddEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
        }
    }

    /// <summary>
    /// Runs on every AdModel Cached event and re-checks the cache for this stage, so a cache event
    /// for another stage leaves the loading state on.
    /// </summary>
    private void VideoCacheCompleteHandler(IEventListener<AdModelEventType> target, object args)
    {
        if (Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.DailySupplyReward))
        {
            m_VideoImageGo.SetActive(true);
            m_LoadingGo.SetActive(false);
        }
        else
        {
            m_VideoImageGo.SetActive(false);
            m_LoadingGo.SetActive(true);
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();

        UIEventListener.Get(m_SureBtnGo.gameObject, "Click_MapDown").onClick = NormalSupplyClickHandler;
        UIEventListener.Get(m_VideoBtnGo.gameObject, "Click_MapDown").onClick = VideoSupplyClickHandler;
        UIEventListener.Get(m_BlackBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        // Drops the Cached listener that Open may have added, so a closed panel no longer toggles
        // its objects.
        Model<AdModel, AdModelEventType>.Instance.RemoveEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);

        UIEventListener.Get(m_SureBtnGo.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_VideoBtnGo.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_BlackBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
    }

    private void NormalSupplyClickHandler(PointerEventData eData)
    {
        Model<PushRewardModel, PushRewardModelEventType>.Instance.WriteRewards(m_PushRewardId, 1f);
        CloseClickHandler(null);
    }

    private void VideoSupplyClickHandler(PointerEventData eData)
    {
        // Returns null when the reward is no longer valid; the click then does nothing and no
        // video plays.
        IPushRewardParser parser = Model<PushRewardModel, PushRewardModelEventType>.Instance.GetValidParser(m_PushRewardId);
        if (parser != null)
        {
            // The ad stage comes from the reward's config rather than the panel, and
            // AdvertisingCallback receives the outcome.
            Model<AdModel, AdModelEventType>.Instance.PlayVideo(AdvertisingCallback, parser.Lo.AdStageType);
        }
    }

    private void AdvertisingCallback(bool result, object args)
    {
        // A failed or skipped video leaves the panel open with nothing written, so the player can
        // retry or take the plain reward.
        if (result)
        {
            Model<PushRewardModel, PushRewardModelEventType>.Instance.WriteRewards(m_PushRewardId, VideoFactor);
            CloseClickHandler(null);
        }
    }

    private void CloseClickHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    /// <summary>
    /// Overridden to true while this panel is open.
    /// </summary>
    public override bool IsPauseTime { get { return true; } }
}
