/*
 * Shows a modal list with one upgrade entry per defense tech configuration, and reports
 * IsPauseTime as true. Init builds the scroll view from a hidden template and groups the build
 * configurations by page type. Open refills the list from DefenseTechConfigLO.Dictionary and gives
 * each entry the "UI" sorting layer at one order above this panel's LayerSort. SortUpdateHandler
 * pushes that order to every entry whenever this panel's sorting changes. The close button and the
 * background area both close the panel through UIManager.
 */
using System;
using System.Collections.Generic;
using Defense;
using Map;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DefenseUpgradePanel : Panel
{
	private GameObject m_CloseBg;

	private GameObject m_CloseBtnGo;

	private ScrollView<DefenseUpgradeSubPanel> m_ScrollView;

	/// <summary>
	/// Build configurations grouped by page type, holding only the page types listed in
	/// m_VaildPageTypes. It is filled once by InitBuildStore.
	/// </summary>
	private Dictionary<BuildPageType, List<BuildConfigLO>> m_BuildStore = new Dictionary<BuildPageType, List<BuildConfigLO>>();

	private List<BuildPageType> m_VaildPageTypes = new List<BuildPageType> { BuildPageType.Base, BuildPageType.Live, BuildPageType.Produce, BuildPageType.Shop, BuildPageType.Defence };

	public override bool IsPauseTime => true;

	public override void Init(Type uiType)
	{
		base.Init(uiType);
		m_CloseBtnGo = opLogicBase.GetGameObject("CloseBtn");
		m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
		ScrollRect scrollRect = opLogicBase.GetComponent<ScrollRect>("ScrollView");
		GameObject gameObject = opLogicBase.GetGameObject("TechItem");
		// The template is hidden so it serves only as the prototype for list entries and never
		// shows as an entry itself.
		gameObject.SetActive(value: false);
		m_ScrollView = new ScrollView<DefenseUpgradeSubPanel>();
		m_ScrollView.Init(scrollRect, gameObject);
		InitBuildStore();
	}

	private void InitBuildStore()
	{
		// Filling only an empty store means that a repeated Init does not append every
		// configuration a second time.
		if (m_BuildStore.Count <= 0)
		{
			Dictionary<int, BuildConfigLO>.Enumerator enumerator = BuildConfigLO.Dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (m_VaildPageTypes.Contains(enumerator.Current.Value.PageType))
				{
					if (!m_BuildStore.ContainsKey(enumerator.Current.Value.PageType))
					{
						m_BuildStore.Add(enumerator.Current.Value.PageType, new List<BuildConfigLO>());
					}
					m_BuildStore[enumerator.Current.Value.PageType].Add(enumerator.Current.Value);
				}
			}
			enumerator.Dispose();
		}
	}

	public override void Open(object[] args = null)
	{
		m_ScrollView.Clear();
		foreach (KeyValuePair<int, DefenseTechConfigLO> entry in DefenseTechConfigLO.Dictionary)
		{
			// Each entry gets a sorting order one above this panel so that its building skin
			// renders over the panel.
			m_ScrollView.AddElm(entry.Value, "UI", LayerSort + 1);
		}
		base.Open(args);
	}

	protected override void SortUpdateHandler()
	{
		base.SortUpdateHandler();
		if (m_ScrollView != null && m_ScrollView.Count > 0)
		{
			int count = m_ScrollView.Count;
			for (int i = 0; i < count; i++)
			{
				// Passes the current LayerSort + 1 to each entry, and the entry forwards it to its
				// skin.
				m_ScrollView.GetElm(i).UpdateSortHandler("UI", LayerSort + 1);
			}
		}
	}

	protected override void AddEvent()
	{
		UIEventListener.Get(m_CloseBtnGo, "Close_Page").onClick = CloseHandler;
		UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
	}

	protected override void RemoveEvent()
	{
		UIEventListener.Get(m_CloseBtnGo, "Click_MapDown").onClick = null;
		UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
		base.RemoveEvent();
	}

	private void CloseHandler(PointerEventData data)
	{
		Singleton<UIManager>.Instance.Close(GetType());
	}
}
