/*
 * Lists the town's residents on two tabs: survival status and combat. Init adds both tabs and sets
 * up the survival sub-panel and the combat scroll view, both hidden; Open selects the first tab.
 * Every tab change, and every resident-count event from RiskerModel, rebuilds the list. Residents
 * are fetched by Id, then shown either in the survival panel or as one scroll item each. Picking a
 * combat item closes this panel and opens ActorPanel for that resident.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 居民列表：生存状态页、战斗能力页，点击居民打开ActorPanel
/// </summary>
public class ResidentPanel : Panel
{
    /// <summary>
    /// These tags are stored on the toggle buttons. Refresh compares m_PageTag with SurvivalTag and
    /// treats any other value as the combat page.
    /// </summary>
    private const string SurvivalTag = "Survival";
    private const string BattleTag = "Battle";

    private GameObject m_CloseBtn;
    private GameObject m_CloseBg;
    private ToggleGroups<ActorToggleBtn> m_Toggle;
    private ResidentSurvivalInfoPanel m_SurvivalPanel;
    private GameObject m_BattleInfoGo;
    private ScrollView<ActorSelectPanelItemSubPanel> m_BattleScrollView;
    private string m_PageTag;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");

        GameObject toggleItem = opLogicBase.GetGameObject("ToggleItem");
        toggleItem.SetActive(false);
        m_Toggle = new ToggleGroups<ActorToggleBtn>();
        m_Toggle.Init(opLogicBase.GetComponent<Transform>("ToggleBtns"), toggleItem);
        m_Toggle.AddSelectHandler(ToggleSelectHandler);
        // Survival is added first, so SetSelectElm(0) in Open shows the survival page.
        AddToggle(SurvivalTag, "ResidentPanel_SurvivalToggle");
        AddToggle(BattleTag, "ResidentPanel_BattleToggle");

        m_SurvivalPanel = new ResidentSurvivalInfoPanel();
        m_SurvivalPanel.SetDisplayObject(opLogicBase.GetGameObject("SurvivalInfo"));
        m_SurvivalPanel.Hide();

        // 战斗能力页的节点在BattleInfo之下
        m_BattleInfoGo = opLogicBase.GetGameObject("BattleInfo");
        // A helper rooted at BattleInfo finds ScrollView and ActorItem under that node.
        var battleInfo = new opLogicBase(m_BattleInfoGo);
        m_BattleScrollView = new ScrollView<ActorSelectPanelItemSubPanel>();
        m_BattleScrollView.Init(battleInfo.GetComponent<ScrollRect>("ScrollView"), battleInfo.GetGameObject("ActorItem"));
        m_BattleInfoGo.SetActive(false);
    }

    private void AddToggle(string tag, string laKey)
    {
        ActorToggleBtn btn = m_Toggle.AddElm();
        btn.Tag = tag;
        btn.Label = LaMgr.GetLa(laKey);
        btn.IsSelect = false;
        btn.RegisterHandler(ToggleClickHandler);
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);
        m_Toggle.SetSelectElm(0);
    }

    private void ToggleClickHandler(IToggleElm elm)
    {
        m_Toggle.SetSelectElm((ActorToggleBtn)elm);
    }

    private void ToggleSelectHandler(ActorToggleBtn btn)
    {
        m_PageTag = btn.Tag;
        Refresh();
    }

    private void Refresh()
    {
        var residents = new List<RiskerVo>();
        List<long> ids = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
        for (int i = 0; i < ids.Count; i++)
        {
            // Results are added in the order GetResidentList returns the Ids.
            residents.Add(Model<RiskerModel, RiskerModelEvent>.Instance.GetRiskerVo(ids[i]));
        }

        // The combat list is cleared on every refresh, including a switch to the survival page, so
        // no old items stay when the tab or the resident count changes.
        m_BattleScrollView.Clear();
        if (m_PageTag == SurvivalTag)
        {
            m_BattleInfoGo.SetActive(false);
            m_SurvivalPanel.Open(residents);
        }
        else
        {
            m_SurvivalPanel.Hide();
            m_BattleInfoGo.SetActive(true);
            // One delegate instance is shared by all items.
            Action<ActorSelectPanelItemSubPanel> selectHandler = ActorSelectHandler;
            for (int i = 0; i < residents.Count; i++)
            {
                m_BattleScrollView.AddElm(residents[i], selectHandler);
            }
        }
    }

    private void ActorSelectHandler(ActorSelectPanelItemSubPanel item)
    {
        // This panel closes before ActorPanel opens, and the resident's Id is passed to ActorPanel
        // as its argument.
        Singleton<UIManager>.Instance.Close(GetType());
        Singleton<UIManager>.Instance.Open(typeof(ActorPanel), LayerType.StatePanel, item.Vo.Id);
    }

    private void ResidentUpdateHandler(IEventListener<RiskerModelEvent> target, object args = null)
    {
        Refresh();
    }

    protected override void AddEvent()
    {
        // Each ResidentAmountUpdate triggers a full Refresh of whichever page is showing.
        Model<RiskerModel, RiskerModelEvent>.Instance.AddEventListener(RiskerModelEvent.ResidentAmountUpdate, ResidentUpdateHandler);
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
    }

    protected override void RemoveEvent()
    {
        Model<RiskerModel, RiskerModelEvent>.Instance.RemoveEventListener(RiskerModelEvent.ResidentAmountUpdate, ResidentUpdateHandler);
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
    }

    private void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    protected override void CloseAnimationDoneHandler()
    {
        // After the close animation, both pages are emptied, so the next Open builds them afresh.
        m_SurvivalPanel.Hide();
        m_BattleScrollView.Clear();
        base.CloseAnimationDoneHandler();
    }

    public override bool IsPauseTime { get { return true; } }
}
