/*
 * Drives a top-bar panel that shows the game-mode name with the current date, a slider for how far
 * the current hour is through the day, one active speed indicator, and a scrolling list of the
 * player's buffs. Init finds the widgets by name and builds the buff list. Open fills every
 * display from the UserModel and PlayerBuffModel singletons, and the handlers registered in
 * AddEvent then keep the date, the speed indicators and the buff list in step as the models fire
 * events. The speed button only writes a new GameSpeed to UserModel, and the indicators are
 * refreshed by the GameSpeedUpdate handler rather than by the click. The buff list is emptied on
 * Open and again after the close animation ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DateMenuPanel : Panel
{
	private Text m_DateText;
	private GameButton m_SpeedChangeBtn;
	private ScrollView<PlayerBuffISubPanel> m_BuffScrollView;
	private Slider m_DayProgress;
	/// <summary>
	/// Indicator objects indexed by the integer value of GameSpeedType. GameSpeedUpdateHandler
	/// shows only the entry whose index equals that value, so the order of the adds in Init must
	/// match the enum.
	/// </summary>
	private List<GameObject> m_GameSpeedBtns = new List<GameObject>();
	/// <summary>
	/// Order in which the speed button cycles speeds. An indicator whose index matches no speed in
	/// this list is never reached by clicking.
	/// </summary>
	private static readonly List<GameSpeedType> GameSpeedSort = new List<GameSpeedType>
	{
		GameSpeedType.Normal,
		GameSpeedType.X2
	};

	public override void Init(Type uiType)
	{
		base.Init(uiType);
		m_DateText = opLogicBase.GetComponent<Text>("DateText");
		m_SpeedChangeBtn = opLogicBase.GetComponent<GameButton>("SpeedChangeBtn");
		m_DayProgress = opLogicBase.GetComponent<Slider>("DayProgress");
		m_GameSpeedBtns.Add(opLogicBase.GetGameObject("x1"));
		m_GameSpeedBtns.Add(opLogicBase.GetGameObject("x2"));
		m_GameSpeedBtns.Add(opLogicBase.GetGameObject("x5"));
		ScrollRect scrollRect = opLogicBase.GetComponent<ScrollRect>("BuffScrollView");
		GameObject item = opLogicBase.GetGameObject("BuffItem");
		m_BuffScrollView = new ScrollView<PlayerBuffISubPanel>();
		// The BuffItem object is the template that the scroll view instantiates for each
		// PlayerBuffVo added to it.
		m_BuffScrollView.Init(scrollRect, item);
	}

	public override void Open(object[] args = null)
	{
		base.Open(args);
		DateUpdateHandler();
		GameSpeedUpdateHandler();
		// Clearing before refilling keeps a reopened panel from listing the same buff twice. A
		// null result from GetValidBuffs leaves the list empty.
		m_BuffScrollView.Clear();
		List<PlayerBuffVo> list = Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetValidBuffs();
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				m_BuffScrollView.AddElm(list[i]);
			}
		}
	}

	/// <summary>
	/// The parameters default to null so Open can call this directly, and the same method also
	/// serves as the DateHourUpdate listener.
	/// </summary>
	private void DateUpdateHandler(IEventListener<UserModelEventType> target = null, object args = null)
	{
		m_DateText.text = GameUtils.GetGameModeColorName(Model<UserModel, UserModelEventType>.Instance.GameModeLo) + " " + Model<UserModel, UserModelEventType>.Instance.GetDate();
		// The hour maps to a 0–1 day fraction for the slider. For example, hour 6 gives 6 / 24 =
		// 0.25, and hour 0 gives an empty bar.
		float num = (float)Model<UserModel, UserModelEventType>.Instance.GetHour() / 24f;
		m_DayProgress.value = num;
	}

	private void GameSpeedUpdateHandler(IEventListener<UserModelEventType> target = null, object args = null)
	{
		// The enum value is used as a list index. If the value is at least the number of
		// indicators, every indicator is hidden.
		int gameSpeed = (int)Model<UserModel, UserModelEventType>.Instance.GameSpeed;
		for (int i = 0; i < m_GameSpeedBtns.Count; i++)
		{
			if (i == gameSpeed)
			{
				m_GameSpeedBtns[i].SetActive(value: true);
			}
			else
			{
				m_GameSpeedBtns[i].SetActive(value: false);
			}
		}
	}

	private void BuffAddHandler(IEventListener<PlayerBuffModelEventType> target, object args)
	{
		// The event argument is the buff id as a boxed int, and the cast throws if it is anything
		// else.
		int num = (int)args;
		bool flag = false;
		// A linear scan for the id, so an Add event for a buff already in the list does not create
		// a second entry.
		for (int i = 0; i < m_BuffScrollView.Count; i++)
		{
			if (m_BuffScrollView.GetElm(i).Vo.Id == num)
			{
				flag = true;
				break;
			}
		}
		if (!flag)
		{
			PlayerBuffVo buffVo = Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetBuffVo(num);
			m_BuffScrollView.AddElm(buffVo);
		}
	}

	private void BuffRemoveHandler(IEventListener<PlayerBuffModelEventType> target, object args)
	{
		int num = (int)args;
		// -1 marks "not found", so a Remove event for a buff that is not listed is ignored.
		int num2 = -1;
		for (int i = 0; i < m_BuffScrollView.Count; i++)
		{
			if (m_BuffScrollView.GetElm(i).Vo.Id == num)
			{
				num2 = i;
				break;
			}
		}
		if (num2 >= 0)
		{
			m_BuffScrollView.RemoveAt(num2);
		}
	}

	protected override void AddEvent()
	{
		Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.DateHourUpdate, DateUpdateHandler);
		Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.GameSpeedUpdate, GameSpeedUpdateHandler);
		Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.AddEventListener(PlayerBuffModelEventType.Add, BuffAddHandler);
		Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.AddEventListener(PlayerBuffModelEventType.Remove, BuffRemoveHandler);
		// Assigning onClick replaces any earlier handler, and RemoveEvent sets it back to null.
		UIEventListener.Get(m_SpeedChangeBtn.gameObject, "Click_MapDown").onClick = ClickChangeSpeedBtnHandler;
	}

	protected override void RemoveEvent()
	{
		Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateHourUpdate, DateUpdateHandler);
		Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.GameSpeedUpdate, GameSpeedUpdateHandler);
		Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.RemoveEventListener(PlayerBuffModelEventType.Add, BuffAddHandler);
		Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.RemoveEventListener(PlayerBuffModelEventType.Remove, BuffRemoveHandler);
		UIEventListener.Get(m_SpeedChangeBtn.gameObject, "Click_MapDown").onClick = null;
		base.RemoveEvent();
	}

	private void ClickChangeSpeedBtnHandler(PointerEventData pData)
	{
		// IndexOf returns -1 for a speed that is not in GameSpeedSort, and the +1 turns that into
		// index 0 (Normal). From Normal, index 0 + 1 = 1 selects X2. From X2, 1 + 1 = 2 reaches
		// the count and wraps to 0, giving Normal.
		int num = GameSpeedSort.IndexOf(Model<UserModel, UserModelEventType>.Instance.GameSpeed) + 1;
		if (num >= GameSpeedSort.Count)
		{
			num = 0;
		}
		GameSpeedType gameSpeedType = GameSpeedSort[num];
		Model<UserModel, UserModelEventType>.Instance.GameSpeed = gameSpeedType;
	}

	protected override void CloseAnimationDoneHandler()
	{
		// The list is cleared only after the close animation, so the buffs stay visible while the
		// panel animates out.
		m_BuffScrollView.Clear();
		base.CloseAnimationDoneHandler();
	}
}
