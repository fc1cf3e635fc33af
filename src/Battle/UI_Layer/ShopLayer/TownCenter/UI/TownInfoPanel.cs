/*
 * Hosts three town pages, an info page and the day and week reports, behind a toggle group built
 * from one template item. Open selects the requested page by its position in m_PageTypes. The
 * toggle's select handler passes the chosen item's PageType to RefreshProduceType, which shows one
 * of the three sub-panels and hides the other two. All three are hidden after Init and again after
 * the close animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TownInfoPanel : Panel
{
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private ToggleGroups<TownInfoToggleItemSubPanel> m_Toggle;
    private TownInfoSubPanel m_InfoPanel;
    private TownReportSubPanel m_DayReportPanel;
    private TownReportSubPanel m_WeekReportPanel;
    private List<TownInfoPageType> m_PageTypes;
    private TownInfoPageType m_PageType;

    /// <summary>
    /// The order here is both the toggle order and the index Open uses. Adding a page means adding
    /// it here and handling it in RefreshProduceType.
    /// </summary>
    public TownInfoPanel()
    {
        m_PageTypes = new List<TownInfoPageType>();
        m_PageTypes.Add(TownInfoPageType.Info);
        m_PageTypes.Add(TownInfoPageType.DayReport);
        m_PageTypes.Add(TownInfoPageType.WeekReport);
    }

    public override void Init(System.Type uiType)
    {
        base.Init(uiType);

        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");

        Transform togglePanel = opLogicBase.GetComponent<Transform>("ToggleBtns");
        GameObject item = opLogicBase.GetGameObject("ToggleItem");
        // The template item is hidden before the toggle group is initialized with it.
        item.SetActive(false);

        m_Toggle = new ToggleGroups<TownInfoToggleItemSubPanel>();
        m_Toggle.Init(togglePanel, item);
        m_Toggle.AddSelectHandler(ToggleSelectHandler);
        // One toggle entry per page type, in m_PageTypes order.
        for (int i = 0; i < m_PageTypes.Count; i++)
        {
            m_Toggle.AddElm(m_PageTypes[i]);
        }

        GameObject info= opLogicBase.GetGameObject("TownInfo");
        m_InfoPanel = new TownInfoSubPanel();
        m_InfoPanel.SetDisplayObject(info);
        m_InfoPanel.Hide();


        GameObject dayReport = opLogicBase.GetGameObject("DayReportInfo");
        m_DayReportPanel = new TownReportSubPanel();
        m_DayReportPanel.SetDisplayObject(dayReport);
        m_DayReportPanel.Hide();

        GameObject weekReport= opLogicBase.GetGameObject("WeekReportInfo");
        m_WeekReportPanel = new TownReportSubPanel();
        m_WeekReportPanel.SetDisplayObject(weekReport);
        m_WeekReportPanel.Hide();
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // Defaults to Info. When args is given, args[0] must be a TownInfoPageType. Example:
        // passing WeekReport gives index 2.
        TownInfoPageType selectType = TownInfoPageType.Info;
        if (args != null)
        {
            selectType = (TownInfoPageType)args[0];
        }
        int index = m_PageTypes.IndexOf(selectType);
        m_Toggle.SetSelectElm(index);

    }

    private void ToggleSelectHandler(TownInfoToggleItemSubPanel item)
    {
        RefreshProduceType(item.PageType);
    }

    private void RefreshProduceType(TownInfoPageType type)
    {
        m_PageType = type;
        // Info uses Show, while both report pages use Open with their page type, because they
        // share the TownReportSubPanel class. A type outside these cases leaves every sub-panel as
        // it is.
        switch (m_PageType)
        {
            case TownInfoPageType.Info:
                {
                    m_InfoPanel.Show();
                    m_DayReportPanel.Hide();
                    m_WeekReportPanel.Hide();
                }
                break;
            case TownInfoPageType.DayReport:
                {
                    m_InfoPanel.Hide();
                    m_DayReportPanel.Open(TownInfoPageType.DayReport);
                    m_WeekReportPanel.Hide();
                }
                break;
            case TownInfoPageType.WeekReport:
                {
                    m_InfoPanel.Hide();
                    m_DayReportPanel.Hide();
                    m_WeekReportPanel.Open(TownInfoPageType.WeekReport);
                }
                break;

        }
    }


    protected override void AddEvent()
    {
        // Both close targets pass the Close_Page sound name.
        UIEventListener.Get(m_CloseBg, ENUM_EVENT_SOUND.Close_Page.ToString()).onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, ENUM_EVENT_SOUND.Close_Page.ToString()).onClick = CloseClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBg).onClick = null;
        UIEventListener.Get(m_CloseBtn).onClick = null;

        base.RemoveEvent();
    }


    private void CloseClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(this.GetType(), false);
    }


    protected override void CloseAnimationDoneHandler()
    {
        // The sub-panels are hidden after the close animation so the next Open starts with all
        // pages hidden.
        m_InfoPanel.Hide();
        m_DayReportPanel.Hide();
        m_WeekReportPanel.Hide();
        base.CloseAnimationDoneHandler();
    }

    public override bool IsPauseTime { get { return true; } }
}
