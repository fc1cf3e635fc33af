/*
 * Shows one modal popup whose buttons depend on the alert type. It can also show an optional icon,
 * price labels, and a video button that waits for an ad to be cached. Callers open it through the
 * static Alert helpers, which close any alert already showing, and then register sure and cancel
 * callbacks on the returned panel. Open stores the args and Refresh lays out the buttons. AddEvent
 * wires the buttons, the background and the close button to the cancel, sure or video handlers.
 * Each handler detaches its callback, closes the panel, and only then runs the callback with its
 * stored args.
 */
#define ASSERTS_AND_ERRORS
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AlertPanel : Panel
{
	/// <summary>
	/// Grid cell sizes: plain buttons are 200x48 and the video button is 200x75. The free-video and
	/// pay layouts both use 240x60.
	/// </summary>
	private static readonly Vector2 NormalBtnLayoutSize = new Vector2(200f, 48f);

	private static readonly Vector2 VideoBtnLayoutSize = new Vector2(200f, 75f);

	private static readonly Vector2 FreeVideoBtnLayoutSize = new Vector2(240f, 60f);

	private Text m_TitleText;

	private Text m_InfoText;

	private RawImage m_Icon;

	private GameObject m_CancelBtnGo;

	private GameObject m_SureBtnGo;

	private GameObject m_VideoBtnGo;

	private GameObject m_FreeVideoBtnGo;

	private GameObject m_LoadingGo;

	private GameObject m_VideoImageGo;

	private GameObject m_PayBtnGo;

	private Text m_OriginalPriceText;

	private Text m_PayBtnText;

	private GameObject m_BlackBg;

	private GameObject m_CloseBtn;

	private GridLayoutGroup m_BtnLayout;

	/// <summary>
	/// Set by AddCancelHandler and fired at most once by CancelClickHandler, from the cancel
	/// button, the background or the close button. Close clears it.
	/// </summary>
	private Action<object[]> m_CancelCallback;

	private object[] m_CancelArgs;

	/// <summary>
	/// Fired at most once by the sure, free-video or pay button, or by the video button once an ad
	/// is cached.
	/// </summary>
	private Action<object[]> m_SureCallback;

	private object[] m_SureArgs;

	private AlertArgs m_Args;

	/// <summary>
	/// Looks up the child widgets by name once, and the other methods use these references
	/// directly.
	/// </summary>
	public override void Init(Type uiType)
	{
		base.Init(uiType);
		m_TitleText = opLogicBase.GetComponent<Text>("TitleText");
		m_InfoText = opLogicBase.GetComponent<Text>("InfoText");
		m_Icon = opLogicBase.GetComponent<RawImage>("Icon");
		m_CancelBtnGo = opLogicBase.GetGameObject("CancelBtn");
		m_SureBtnGo = opLogicBase.GetGameObject("SureBtn");
		m_VideoBtnGo = opLogicBase.GetGameObject("VideoBtn");
		m_FreeVideoBtnGo = opLogicBase.GetGameObject("FreeVideoBtn");
		m_PayBtnGo = opLogicBase.GetGameObject("PayBtn");
		m_LoadingGo = opLogicBase.GetGameObject("LoadingGo");
		m_VideoImageGo = opLogicBase.GetGameObject("VideoImage");
		m_PayBtnText = opLogicBase.GetComponent<Text>("PayBtnText");
		m_OriginalPriceText = opLogicBase.GetComponent<Text>("OriginalPriceText");
		m_BlackBg = opLogicBase.GetGameObject("BackgroundArea");
		m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
		m_BtnLayout = opLogicBase.GetComponent<GridLayoutGroup>("Btns");
	}

	public override void Open(object[] args = null)
	{
		// args[0] must be an AlertArgs; a null args array or another type at index 0 throws.
		m_Args = (AlertArgs)args[0];
		Refresh();
		base.Open(args);
	}

	private void Refresh()
	{
		// Each case sets every button's active state explicitly, so no button from an earlier
		// layout stays visible.
		switch (m_Args.Type)
		{
		case AlertPanelType.Alert:
			m_CancelBtnGo.SetActive(value: false);
			m_SureBtnGo.SetActive(value: true);
			m_VideoBtnGo.SetActive(value: false);
			m_PayBtnGo.SetActive(value: false);
			m_FreeVideoBtnGo.SetActive(value: false);
			m_BtnLayout.cellSize = NormalBtnLayoutSize;
			break;
		case AlertPanelType.YesOrNo:
			m_CancelBtnGo.SetActive(value: true);
			m_SureBtnGo.SetActive(value: true);
			m_VideoBtnGo.SetActive(value: false);
			m_PayBtnGo.SetActive(value: false);
			m_FreeVideoBtnGo.SetActive(value: false);
			m_BtnLayout.cellSize = NormalBtnLayoutSize;
			break;
		case AlertPanelType.Video:
			m_CancelBtnGo.SetActive(value: false);
			m_SureBtnGo.SetActive(value: false);
			m_VideoBtnGo.SetActive(value: true);
			m_PayBtnGo.SetActive(value: false);
			m_FreeVideoBtnGo.SetActive(value: false);
			m_BtnLayout.cellSize = VideoBtnLayoutSize;
			// If an ad is already cached, the video icon shows at once. Otherwise a loading
			// indicator shows, a preload starts, and the Cached event updates the state later;
			// RemoveEvent detaches that listener.
			if (Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.Null))
			{
				m_VideoImageGo.SetActive(value: true);
				m_LoadingGo.SetActive(value: false);
			}
			else
			{
				Model<AdModel, AdModelEventType>.Instance.AddEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
				Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
				m_VideoImageGo.SetActive(value: false);
				m_LoadingGo.SetActive(value: true);
			}
			break;
		case AlertPanelType.FreeVideo:
			m_CancelBtnGo.SetActive(value: false);
			m_SureBtnGo.SetActive(value: false);
			m_VideoBtnGo.SetActive(value: false);
			m_PayBtnGo.SetActive(value: false);
			m_FreeVideoBtnGo.SetActive(value: true);
			m_BtnLayout.cellSize = FreeVideoBtnLayoutSize;
			break;
		case AlertPanelType.Pay:
			// Pay shows Cancel beside the price button and uses the wide 240x60 cell.
			m_CancelBtnGo.SetActive(value: true);
			m_SureBtnGo.SetActive(value: false);
			m_VideoBtnGo.SetActive(value: false);
			m_PayBtnGo.SetActive(value: true);
			m_FreeVideoBtnGo.SetActive(value: false);
			m_PayBtnText.text = m_Args.PriceStr;
			// The original price label only appears for a non-empty string; null or empty hides
			// it.
			if (!string.IsNullOrEmpty(m_Args.OriginalPriceStr))
			{
				m_OriginalPriceText.gameObject.SetActive(value: true);
				m_OriginalPriceText.text = m_Args.OriginalPriceStr;
			}
			else
			{
				m_OriginalPriceText.gameObject.SetActive(value: false);
			}
			m_BtnLayout.cellSize = FreeVideoBtnLayoutSize;
			break;
		}
		if (m_Args.Texture != null)
		{
			m_Icon.texture = m_Args.Texture;
			// SetNativeSize resizes the icon to the texture's pixel dimensions.
			m_Icon.SetNativeSize();
			m_Icon.gameObject.SetActive(value: true);
		}
		else
		{
			m_Icon.gameObject.SetActive(value: false);
		}
		m_InfoText.alignment = m_Args.TextAnchor;
		m_InfoText.text = m_Args.ContentText;
	}

	private void VideoCacheCompleteHandler(IEventListener<AdModelEventType> target, object args)
	{
		// Re-queries the cache instead of relying on the event alone, so the icon only shows while
		// an ad really counts as cached.
		if (Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.Null))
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

	/// <summary>
	/// Replaces any earlier cancel callback instead of adding to it, and the args are handed to the
	/// handler unchanged. Call it after Alert returns, because opening may close a previous alert
	/// and Close nulls callbacks.
	/// </summary>
	public void AddCancelHandler(Action<object[]> handler, params object[] args)
	{
		m_CancelCallback = handler;
		m_CancelArgs = args;
	}

	/// <summary>
	/// Follows the same replacing rule as AddCancelHandler, for the sure, free-video, pay and
	/// cached video buttons.
	/// </summary>
	public void AddSureHandler(Action<object[]> handler, params object[] args)
	{
		m_SureCallback = handler;
		m_SureArgs = args;
	}

	protected override void AddEvent()
	{
		base.AddEvent();
		UIEventListener.Get(m_CancelBtnGo, "Click_MapDown").onClick = CancelClickHandler;
		UIEventListener.Get(m_SureBtnGo, "Click_MapDown").onClick = SureClickHandler;
		UIEventListener.Get(m_VideoBtnGo, "Click_MapDown").onClick = VideoClickHandler;
		// Free-video and pay reuse the sure path, so one sure callback serves whichever confirm
		// button the type shows.
		UIEventListener.Get(m_FreeVideoBtnGo, "Click_MapDown").onClick = SureClickHandler;
		UIEventListener.Get(m_PayBtnGo, "Click_MapDown").onClick = SureClickHandler;
		// Tapping the dimmed background or the close button counts as cancel.
		UIEventListener.Get(m_BlackBg, "Click_MapDown").onClick = CancelClickHandler;
		UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = CancelClickHandler;
	}

	protected override void RemoveEvent()
	{
		base.RemoveEvent();
		// Drops the ad-cache listener that Refresh may have added, so a closed panel gets no
		// further cache events.
		Model<AdModel, AdModelEventType>.Instance.RemoveEventListener(AdModelEventType.Cached, VideoCacheCompleteHandler);
		UIEventListener.Get(m_CancelBtnGo, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_SureBtnGo, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_VideoBtnGo, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_FreeVideoBtnGo, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_PayBtnGo, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_BlackBg, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
	}

	public override void Close(bool isDestroy)
	{
		// Only the callbacks are cleared; the stored args remain until the next registration or
		// click overwrites them.
		m_SureCallback = null;
		m_CancelCallback = null;
		base.Close(isDestroy);
	}

	private void CancelClickHandler(PointerEventData eData)
	{
		// A FreeVideo alert ignores cancel entirely, so background, close and cancel taps leave it
		// open until its own button is pressed.
		if (m_Args.Type != AlertPanelType.FreeVideo)
		{
			if (m_CancelCallback != null)
			{
				// Copies to locals and clears the fields before closing, because Close nulls the
				// callbacks. This also makes the callback fire at most once.
				Action<object[]> cancelCallback = m_CancelCallback;
				object[] cancelArgs = m_CancelArgs;
				m_CancelCallback = null;
				m_CancelArgs = null;
				CloseClickHandler(null);
				cancelCallback(cancelArgs);
			}
			else
			{
				CloseClickHandler(null);
			}
		}
	}

	private void SureClickHandler(PointerEventData eData)
	{
		if (m_SureCallback != null)
		{
			Action<object[]> sureCallback = m_SureCallback;
			object[] sureArgs = m_SureArgs;
			m_SureCallback = null;
			m_SureArgs = null;
			CloseClickHandler(null);
			sureCallback(sureArgs);
		}
		else
		{
			CloseClickHandler(null);
		}
	}

	private void VideoClickHandler(PointerEventData eData)
	{
		// Without a cached ad, the tap only restarts preloading and the panel stays open; a later
		// tap after caching runs the callback.
		if (!Model<AdModel, AdModelEventType>.Instance.HasCache(AdStageType.Null))
		{
			Model<AdModel, AdModelEventType>.Instance.PreLoadAd();
			return;
		}
		if (m_SureCallback != null)
		{
			Action<object[]> sureCallback = m_SureCallback;
			object[] sureArgs = m_SureArgs;
			m_SureCallback = null;
			m_SureArgs = null;
			CloseClickHandler(null);
			sureCallback(sureArgs);
		}
		else
		{
			CloseClickHandler(null);
		}
	}

	private void CloseClickHandler(PointerEventData eData)
	{
		Singleton<UIManager>.Instance.Close(GetType(), false);
	}

	/// <summary>
	/// Time stays paused while an alert is open.
	/// </summary>
	public override bool IsPauseTime => true;

	/// <summary>
	/// Builds a Pay alert with no original price, so the original price label is hidden.
	/// </summary>
	public static AlertPanel AlertPay(string info, string priceStr, TextAnchor anchor = TextAnchor.MiddleCenter)
	{
		return Alert(new AlertArgs
		{
			Type = AlertPanelType.Pay,
			ContentText = info,
			TextAnchor = anchor,
			PriceStr = priceStr
		});
	}

	public static AlertPanel Alert(AlertPanelType type, string info, TextAnchor anchor = TextAnchor.MiddleCenter)
	{
		return Alert(new AlertArgs
		{
			Type = type,
			ContentText = info,
			TextAnchor = anchor
		});
	}

	public static AlertPanel Alert(AlertArgs args)
	{
		// Any open alert is closed first, so only one shows at a time. The result is null if the
		// UIManager returns something other than an AlertPanel.
		if (Singleton<UIManager>.Instance.IsOpen(typeof(AlertPanel)))
		{
			Singleton<UIManager>.Instance.Close(typeof(AlertPanel), false);
		}
		return Singleton<UIManager>.Instance.Open(typeof(AlertPanel), LayerType.PopPanel, new object[] { args }) as AlertPanel;
	}
}
