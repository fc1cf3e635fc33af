/*
 * Shows the gold, experience and research rewards of a finished battle and offers an ad video that
 * multiplies them. Open reads the actors, reward list, multiplier and ad stage from its args.
 * Refresh then fills the texts and the video-button state, and UpdateValue shows only the reward
 * rows that are present. Both the video button and the close button end in CloseClickHandler,
 * which logs and pays out the rewards with whatever multiplier remains. That is the full factor
 * after a successful video, and 1 after a failed video, a close-button tap, or any run on PC.
 */
#define ASSERTS_AND_ERRORS
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleResultPanel : Panel
{
	private GameObject m_CloseBg;

	private GameObject m_CloseBtn;

	private GameObject m_GoldInfoGo;

	private GameObject m_ExpInfoGo;

	private GameObject m_ResearchInfoGo;

	private AdvancedText m_GoldValueText;

	private AdvancedText m_ExpValueText;

	private AdvancedText m_ResearchValueText;

	private GameButton m_VideoBtn;

	private GameObject m_LoadingGo;

	private GameObject m_VideoImageGo;

	private GameObject m_GetRewardTextGo;

	private Text m_DescText;

	private Text m_VideoBtnText;

	private List<long> m_Actors;

	private RewardList m_Rewards;

	/// <summary>
	/// Reward multiplier used for both display and payout. It is reset to 1 on PC, after a failed
	/// video, and on a close-button tap.
	/// </summary>
	private float m_Factor;

	/// <summary>
	/// Ad stage whose cache gates the video button; it is ExploreReward unless a fourth arg is
	/// passed.
	/// </summary>
	private AdStageType m_AdStageType;

	public override void Init(Type uiType)
	{
		base.Init(uiType);
		m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
		m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
		m_GoldInfoGo = opLogicBase.GetGameObject("Gold");
		m_ExpInfoGo = opLogicBase.GetGameObject("Exp");
		m_ResearchInfoGo = opLogicBase.GetGameObject("Research");
		m_GoldValueText = opLogicBase.GetComponent<AdvancedText>("GoldValueText");
		m_ExpValueText = opLogicBase.GetComponent<AdvancedText>("ExpValueText");
		m_ResearchValueText = opLogicBase.GetComponent<AdvancedText>("ResearchValueText");
		m_DescText = opLogicBase.GetComponent<Text>("DescText");
		m_VideoBtnText = opLogicBase.GetComponent<Text>("VideoBtnText");
		m_VideoBtn = opLogicBase.GetComponent<GameButton>("VideoBtn");
		m_LoadingGo = opLogicBase.GetGameObject("LoadingGo");
		m_VideoImageGo = opLogicBase.GetGameObject("VideoImage");
		m_GetRewardTextGo = opLogicBase.GetGameObject("GetRewardText");
	}

	public override void Open(object[] args = null)
	{
		// Expected args: [0] List<long> actors, [1] RewardList, optional [2] boxed float factor,
		// optional [3] AdStageType. For example, {actors, rewards, 2f} gives factor 2 and stage
		// ExploreReward. args[2] must box a float exactly, because unboxing a boxed double or int
		// throws.
		m_Actors = (List<long>)args[0];
		m_Rewards = (RewardList)args[1];
		m_Factor = ((args.Length > 2) ? ((float)args[2]) : 1f);
		m_AdStageType = ((args.Length <= 3) ? AdStageType.ExploreReward : ((AdStageType)args[3]));
		base.Open(args);
		Refresh();
	}

	private void Refresh()
	{
		// On PC the video button becomes a plain collect button, and the factor is forced to 1 so
		// the display and the payout match.
		if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC)
		{
			m_DescText.text = LaMgr.GetLa("BattleResultPanel_PC_DescText");
			m_VideoImageGo.SetActive(value: false);
			m_LoadingGo.SetActive(value: false);
			m_GetRewardTextGo.SetActive(value: true);
			m_VideoBtnText.gameObject.SetActive(value: false);
			m_Factor = 1f;
		}
		else
		{
			string la = LaMgr.GetLa("BattleResultPanel_DescText");
			// The description shows the multiplier; a factor of 2 replaces %value% with "2".
			la = StringUtils.ReplaceStr(la, "%value%", m_Factor.ToString());
			m_DescText.text = la;
			m_GetRewardTextGo.SetActive(value: false);
			// Free ads for ExploreReward, or a bought SkipAd item, show the free-ad label with the
			// video icon without checking the cache.
			if (Model<UserModel, UserModelEventType>.Instance.IsFreeAd(AdStageType.ExploreReward) || Model<UserModel, UserModelEventType>.Instance.HasPayInfo(PayItemType.SkipAd))
			{
				m_VideoBtnText.gameObject.SetActive(value: true);
				m_VideoImageGo.SetActive(value: true);
				m_LoadingGo.SetActive(value: false);
				m_VideoBtnText.text = LaMgr.GetLa("AlertPanel_FreeAdBtnText");
			}
			else
			{
				m_VideoBtnText.text = LaMgr.GetLa("BattleResultPanel_VideoBtnText");
				if (Model<AdModel, AdModelEventType>.Instance.HasCache(m_AdStageType))
				{
					m_VideoImageGo.SetActive(value: true);
					m_LoadingGo.SetActive(value: false);
				}
				else
				{
					Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
					m_VideoImageGo.SetActive(value: false);
					m_LoadingGo.SetActive(value: true);
					// This listener switches loading to the icon once an ad is cached, and
					// RemoveEvent detaches it.
					Model<AdModel, AdModelEventType>.Instance.AddEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
				}
			}
		}
		// Values are shown already multiplied by m_Factor, so on PC they appear at 1x.
		UpdateValue(m_Rewards, RewardType.ActorGold);
		UpdateValue(m_Rewards, RewardType.ActorExp);
		UpdateValue(m_Rewards, RewardType.Research);
	}

	private void VideoCacheCompleteHandler(IEventListener<AdModelEventType> target, object args)
	{
		if (Model<AdModel, AdModelEventType>.Instance.HasCache(m_AdStageType))
		{
			m_VideoImageGo.SetActive(value: true);
			m_LoadingGo.SetActive(value: false);
		}
		else
		{
			m_VideoImageGo.SetActive(value: false);
			m_LoadingGo.SetActive(value: true);
		}
	}

	private void UpdateValue(RewardList rewards, RewardType type)
	{
		// Hides a row when the list has no simple parser for that type; any other reward type is
		// left untouched.
		IRewardParser iRewardParser = null;
		switch (type)
		{
		case RewardType.ActorGold:
			if ((iRewardParser = rewards.GetSimpleParser(type)) != null)
			{
				m_GoldInfoGo.SetActive(value: true);
				m_GoldValueText.text = iRewardParser.Desc(m_Factor, force: true);
			}
			else
			{
				m_GoldInfoGo.SetActive(value: false);
			}
			break;
		case RewardType.ActorExp:
			if ((iRewardParser = rewards.GetSimpleParser(type)) != null)
			{
				m_ExpInfoGo.SetActive(value: true);
				m_ExpValueText.text = iRewardParser.Desc(m_Factor, force: true);
			}
			else
			{
				m_ExpInfoGo.SetActive(value: false);
			}
			break;
		case RewardType.Research:
			if ((iRewardParser = rewards.GetSimpleParser(type)) != null)
			{
				m_ResearchInfoGo.SetActive(value: true);
				m_ResearchValueText.text = iRewardParser.Desc(m_Factor, force: true);
			}
			else
			{
				m_ResearchInfoGo.SetActive(value: false);
			}
			break;
		}
	}

	protected override void AddEvent()
	{
		UIEventListener.Get(m_VideoBtn.gameObject, "Click_MapDown").onClick = ClickPlayVideoHandler;
		UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
	}

	protected override void RemoveEvent()
	{
		Model<AdModel, AdModelEventType>.Instance.RemoveEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
		UIEventListener.Get(m_VideoBtn.gameObject, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
		base.RemoveEvent();
	}

	private void ClickPlayVideoHandler(PointerEventData pData)
	{
		if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC)
		{
			// On PC the click pays out directly as a success, with the factor already at 1.
			AdvertisingCallback(result: true, null);
			return;
		}
		// Without a cached ad, the tap only restarts preloading and the panel stays open.
		if (!Model<AdModel, AdModelEventType>.Instance.HasCache(m_AdStageType))
		{
			Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
			return;
		}
		Model<AdModel, AdModelEventType>.Instance.PlayVideo(AdvertisingCallback, m_AdStageType, null);
	}

	private void AdvertisingCallback(bool result, object args)
	{
		// A failed video (result false) drops the multiplier to 1, but the rewards are still paid
		// as the panel closes.
		if (m_Rewards != null && !result)
		{
			m_Factor = 1f;
		}
		// Passing null keeps the factor, since only a real pointer event resets it.
		CloseClickHandler(null);
	}

	private void CloseClickHandler(PointerEventData pData)
	{
		// A real close-button tap gives up the multiplier.
		if (pData != null)
		{
			m_Factor = 1f;
		}
		// Logs the gold and research income, then pops and writes in the rewards, all with the
		// same factor (for example 2 after a successful video), before the panel closes.
		if (m_Rewards != null)
		{
			Model<UserModel, UserModelEventType>.Instance.AddOtherIncomeLog(m_Rewards.GetAmount(RewardType.Gold, m_Factor));
			Model<UserModel, UserModelEventType>.Instance.AddOtherResearchRewardLog(m_Rewards.GetAmount(RewardType.Research, m_Factor));
			m_Rewards.PopRewards(m_Factor, true);
			m_Rewards.WriteIn(m_Actors, m_Factor, false, true);
		}
		Singleton<UIManager>.Instance.Close(GetType(), false);
	}

	public override bool IsPauseTime => true;
}
