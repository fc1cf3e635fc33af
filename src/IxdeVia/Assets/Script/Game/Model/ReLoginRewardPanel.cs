/*
 * Offline reward panel. Open takes the elapsed seconds and a RewardList. Refresh writes the hours
 * and minutes away and the cap into the description, labels the video button with the pay factor,
 * and shows the gold and research rows only when the list has a parser for them. A true result
 * from the ReLoginReward ad collects at that factor, while a false result or closing collects at
 * 1. While the panel is open, the ad model's Cached event swaps the loading indicator for the
 * video icon.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 离线收益：args[0] 离线秒数，args[1] 奖励列表；看视频按倍率领取
/// </summary>
public class ReLoginRewardPanel : Panel
{
    private GameObject m_CloseBtn;
    private GameButton m_VideoBtn;
    private GameObject m_VideoImageGo;
    private GameObject m_LoadingGo;
    private Text m_VideoBtnText;
    private Text m_DescText;
    private GameObject m_GoldInfoGo;
    private GameObject m_ResearchInfoGo;
    private Text m_GoldValueText;
    private Text m_ResearchValueText;

    private float m_PassSeconds;
    private RewardList m_Rewards;

    public override void Init(Type uiType)
    {
        base.Init(uiType);
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_VideoBtn = opLogicBase.GetComponent<GameButton>("VideoBtn");
        m_VideoImageGo = opLogicBase.GetGameObject("VideoImage");
        m_LoadingGo = opLogicBase.GetGameObject("LoadingGo");
        m_VideoBtnText = opLogicBase.GetComponent<Text>("VideoBtnText");
        m_DescText = opLogicBase.GetComponent<Text>("DescText");
        m_GoldInfoGo = opLogicBase.GetGameObject("Gold");
        m_ResearchInfoGo = opLogicBase.GetGameObject("Research");
        m_GoldValueText = opLogicBase.GetComponent<Text>("GoldValueText");
        m_ResearchValueText = opLogicBase.GetComponent<Text>("ResearchValueText");
    }

    public override void Open(object[] args = null)
    {
        // args[0] must be a boxed float. A boxed int or double fails this unboxing cast.
        m_PassSeconds = (float)args[0];
        m_Rewards = (RewardList)args[1];
        base.Open(args);
        Refresh();
    }

    private void Refresh()
    {
        var user = Model<UserModel, UserModelEventType>.Instance;
        string desc = LaMgr.GetLa("ReLoginRewardPanel_DescText");
        // For example, 5430 s gives 5430 / 3600 = 1 hour and 5430 % 3600 = 1830, and 1830 / 60 =
        // 30 minutes, so "1h30m". The {1:00} format pads the minutes to two digits.
        desc = StringUtils.ReplaceStr(desc, "%time%", string.Format("{0}h{1:00}m", (int)(m_PassSeconds / 3600), (int)(m_PassSeconds % 3600 / 60)));
        // The cap is divided by 3600 and formatted with "0.#", so at most one decimal digit shows
        // and a whole number shows none.
        desc = StringUtils.ReplaceStr(desc, "%max%", (user.GetReLoginMaxTime() / 3600).ToString("0.#"));
        m_DescText.text = desc;

        string videoText = LaMgr.GetLa("ReLoginRewardPanel_VideoBtnText");
        m_VideoBtnText.text = StringUtils.ReplaceStr(videoText, "%value%", user.GetReLoginRewardPayFactor().ToString());
        // Requests an ad load when none is cached. The Cached handler flips the icon once it
        // arrives.
        if (!Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.ReLoginReward))
        {
            Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
        }
        // Called directly with nulls to set the icon or loading state from the current cache,
        // because an ad that is already cached raises no new Cached event.
        VideoCacheCompleteHandler(null, null);

        UpdateValue(m_GoldInfoGo, m_GoldValueText, RewardType.Gold);
        UpdateValue(m_ResearchInfoGo, m_ResearchValueText, RewardType.Research);
    }

    private void UpdateValue(GameObject infoGo, Text valueText, RewardType type)
    {
        IRewardParser parser = m_Rewards.GetSimpleParser(type);
        // The row is hidden when the list has no simple parser for this reward type.
        infoGo.SetActive(parser != null);
        if (parser != null)
        {
            valueText.text = parser.Desc(1, true);
        }
    }

    private void VideoCacheCompleteHandler(IEventListener<AdModelEventType> target, object args)
    {
        bool hasCache = Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.ReLoginReward);
        m_VideoImageGo.SetActive(hasCache);
        m_LoadingGo.SetActive(!hasCache);
    }

    private void ClickPlayVideoHandler(PointerEventData pData)
    {
        // Without a cached ad the click only requests a load. The player must click again once the
        // icon appears.
        if (!Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.ReLoginReward))
        {
            Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
            return;
        }
        Model<AdModel, AdModelEventType>.Instance.PlayVideo(AdvertisingCallback, AdStageType.ReLoginReward);
    }

    private void AdvertisingCallback(bool result, object args)
    {
        // A false ad result still collects, at the base factor of 1.
        Collect(result ? Model<UserModel, UserModelEventType>.Instance.GetReLoginRewardPayFactor() : 1f);
    }

    private void CloseClickHandler(PointerEventData pData)
    {
        // Closing without watching still grants the base reward.
        Collect(1f);
    }

    private void Collect(float factor)
    {
        Model<UserModel, UserModelEventType>.Instance.WritReLoginRewards(factor);
        // The list is released because the panel closes right after writing.
        m_Rewards = null;
        Singleton<UIManager>.Instance.Close(GetType());
    }

    protected override void AddEvent()
    {
        Model<AdModel, AdModelEventType>.Instance.AddEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
        UIEventListener.Get(m_VideoBtn.gameObject, "Click_MapDown").onClick = ClickPlayVideoHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
    }

    protected override void RemoveEvent()
    {
        // Must match the registration in AddEvent, or the ad model keeps calling the handler after
        // the panel closes.
        Model<AdModel, AdModelEventType>.Instance.RemoveEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
        UIEventListener.Get(m_VideoBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = null;
        base.RemoveEvent();
    }

    public override bool IsPauseTime { get { return true; } }
}
