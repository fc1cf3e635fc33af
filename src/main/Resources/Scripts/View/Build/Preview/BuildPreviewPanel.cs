/*
 * Shows the build menu: page toggles for the Base, Produce, Shop and Defence categories and a
 * scrolling list of BuildPreviewItemSubPanel entries for the selected page. Init groups the
 * building configs by page into m_BuildStore once. Open rebuilds the toggles and selects the
 * requested or previous page, and the toggle select handler fills the list through
 * RefreshPageType. The list is refilled when a building on the current page is unlocked, item sort
 * orders follow the panel's own, and GetPagTag and GetBuild expose a toggle or item object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildPreviewPanel : Panel
{
    private GameObject m_CloseBg;
    private GameObject m_CloseBtnGo;

    private ToggleGroups<BuildPageTypeToggleItemSubPanel> m_Toggle;
    private ScrollView<BuildPreviewItemSubPanel> m_ScrollView;

    /// <summary>
    /// Building configs per page, filled once and kept for the panel's lifetime; only pages in
    /// m_ValidPageTypes get an entry.
    /// </summary>
    private Dictionary<BuildPageType, List<Map.BuildConfigLO>> m_BuildStore = new Dictionary<BuildPageType, List<Map.BuildConfigLO>>();
    /// <summary>
    /// Current page; kept across opens, so Open without args reselects the last page shown.
    /// </summary>
    private BuildPageType m_PageType = BuildPageType.Base;
    /// <summary>
    /// This order is the toggle order, which GetPagTag relies on to map a page to a toggle index.
    /// </summary>
    private List<BuildPageType> m_ValidPageTypes = new List<BuildPageType>()
    {
        BuildPageType.Base,
        BuildPageType.Produce,
        BuildPageType.Shop,
        BuildPageType.Defence
    };

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBtnGo = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");

        Transform tglContainer = opLogicBase.GetComponent<Transform>("ToggleBtns");
        GameObject tglElm = opLogicBase.GetGameObject("ToggleItem");
        // The template objects are hidden; the toggle group and scroll view are built from them.
        tglElm.SetActive(false);

        m_Toggle = new ToggleGroups<BuildPageTypeToggleItemSubPanel>();
        m_Toggle.Init(tglContainer, tglElm);
        m_Toggle.AddSelectHandler(ToggleSelectHandler);

        ScrollRect ScrollView = opLogicBase.GetComponent<ScrollRect>("ScrollView");
        GameObject item = opLogicBase.GetGameObject("BuildItem");
        item.SetActive(false);

        m_ScrollView = new ScrollView<BuildPreviewItemSubPanel>();
        m_ScrollView.Init(ScrollView, item);

        InitBuildStore();
    }

    private void InitBuildStore()
    {
        // The count check stops a second call from adding every config to the lists again.
        if (m_BuildStore.Count <= 0)
        {
            foreach (var item in Map.BuildConfigLO.Dictionary)
            {
                if (m_ValidPageTypes.Contains(item.Value.PageType))
                {
                    if (!m_BuildStore.ContainsKey(item.Value.PageType))
                    {
                        m_BuildStore.Add(item.Value.PageType, new List<Map.BuildConfigLO>());
                    }

                    m_BuildStore[item.Value.PageType].Add(item.Value);
                }
            }
        }
    }

    public override void Open(object[] args = null)
    {
        if (m_BuildStore.Count > 0)
        {
            // Toggles are rebuilt on each open, and only when at least one page has buildings.
            m_Toggle.Clear();

            if (args != null)
            {
                m_PageType = (BuildPageType)args[0];
            }

            // showIndex always equals i, so prevIndex ends as the position of m_PageType in
            // m_ValidPageTypes, e.g. Shop gives 2; a page not in the list leaves 0, which selects
            // Base.
            int showIndex = 0;
            int prevIndex = 0;
            for (int i = 0; i < m_ValidPageTypes.Count; i++)
            {
                if (m_ValidPageTypes[i] == m_PageType)
                {
                    prevIndex = showIndex;
                }

                m_Toggle.AddElm(m_ValidPageTypes[i]);
                showIndex++;
            }
            m_Toggle.SetSelectElm(prevIndex);
        }

        base.Open(args);
    }

    private void ToggleSelectHandler(BuildPageTypeToggleItemSubPanel item)
    {
        RefreshPageType(item.PageType);
    }

    private void RefreshPageType(BuildPageType type)
    {
        m_PageType = type;

        m_ScrollView.Clear();
        if (m_BuildStore.ContainsKey(type))
        {
            // Builds the shown order: unlocked buildings sorted by Sort, then still-locked
            // buildings whose Parents pass IsUnlockBuilds, sorted the same way; any other locked
            // building is left out. OrderBy keeps equal Sort values in store order.
            List<Map.BuildConfigLO> lockBuilds = new List<Map.BuildConfigLO>();

            List<Map.BuildConfigLO> temp1 = null;
            List<Map.BuildConfigLO> temp2 = null;

            List<Map.BuildConfigLO> store = m_BuildStore[type];
            for (int i = 0, count = store.Count; i < count; i++)
            {
                Map.BuildConfigLO lo = store[i];
                if (Model<BuildModel, BuildModelEventType>.Instance.IsUnlockBuild(lo.id))
                {
                    if (temp1 == null)
                    {
                        temp1 = new List<Map.BuildConfigLO>();
                    }
                    temp1.Add(lo);
                }
                else if (Model<BuildModel, BuildModelEventType>.Instance.IsUnlockBuilds(lo.Parents))
                {
                    if (temp2 == null)
                    {
                        temp2 = new List<Map.BuildConfigLO>();
                    }
                    temp2.Add(lo);
                }
            }

            if (temp1 != null)
            {
                temp1 = temp1.OrderBy(e => e.Sort).ToList();
                lockBuilds.AddRange(temp1);
            }

            if (temp2 != null)
            {
                temp2 = temp2.OrderBy(e => e.Sort).ToList();
                lockBuilds.AddRange(temp2);
            }

            for (int i = 0; i < lockBuilds.Count; i++)
            {
                // Each item gets one sorting order above the panel so its skin draws over the
                // panel.
                m_ScrollView.AddElm(lockBuilds[i], "UI", LayerSort + 1);
            }
        }

        // Guide state is asked to update on the next frame, after the list has changed.
        Model<GuideModel, GuideModelEventType>.Instance.UpdateAtNextFrame();
    }

    protected override void SortUpdateHandler()
    {
        base.SortUpdateHandler();

        if (m_ScrollView != null && m_ScrollView.Count > 0)
        {
            int count = m_ScrollView.Count;
            for (int i = 0; i < count; i++)
            {
                // Keeps every item's skin at LayerSort + 1 when the panel's sort changes, the same
                // value used when the items were added.
                m_ScrollView.GetElm(i).UpdateSortHandler("UI", LayerSort + 1);
            }
        }
    }

    protected override void AddEvent()
    {
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.BuildUnlockUpdate, BuildUnlockUpdateHandler);

        UIEventListener.Get(m_CloseBtnGo, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
    }

    protected override void RemoveEvent()
    {
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.BuildUnlockUpdate, BuildUnlockUpdateHandler);

        UIEventListener.Get(m_CloseBtnGo, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    private void BuildUnlockUpdateHandler(IEventListener<BuildModelEventType> target, object args)
    {
        // args carries the unlocked building's id; only a change on the page being shown needs a
        // refresh.
        Map.BuildConfigLO lo = Map.BuildConfigLO.Get((int)args);
        if (lo.PageType == m_PageType)
        {
            RefreshPageType(lo.PageType);
        }
    }

    private void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(typeof(BuildPreviewPanel));
    }

    public bool IsTag(BuildPageType type)
    {
        return m_PageType == type;
    }

    public GameObject GetPagTag(BuildPageType type)
    {
        if (m_Toggle != null)
        {
            // The toggle index matches the position in m_ValidPageTypes because Open adds toggles
            // in that order; the method returns null when the page is absent or no such toggle
            // exists.
            int index = m_ValidPageTypes.IndexOf(type);
            if (index >= 0 && index < m_Toggle.Count)
            {
                return m_Toggle.GetElm(index).DisplayObject;
            }
        }
        return null;
    }

    public GameObject GetBuild(int id)
    {
        if (m_ScrollView != null)
        {
            Map.BuildConfigLO lo = Map.BuildConfigLO.Get(id);
            int count = m_ScrollView.Count;
            // Linear search over the items now in the list; returns null when the building is not
            // on the page shown.
            for (int i = 0; i < count; i++)
            {
                BuildPreviewItemSubPanel item = m_ScrollView.GetElm(i);
                if (item.Lo.id == id)
                {
                    return item.DisplayObject;
                }
            }
        }
        return null;
    }

    public override bool IsPauseTime
    {
        get
        {
            return true;
        }
    }

}
