/*
 * Shows a sortable table of residents. The panel receives a list of RiskerVo records and fills a
 * scroll view with one ResidentSurvivalItemSubPanel row per record. It also wires seven
 * ResidentTitleSortItem column headers to one shared click handler. Clicking a header advances
 * that header's sort state, reorders the shared list in place by the header's property and
 * rebuilds the rows; any header for another property goes back to the unsorted look. Each row
 * takes its shown values from the live actor on the map, stripes its background by scroll index,
 * and opens the actor detail panel when its view sign is clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// 居民生存状态页
public class ResidentSurvivalInfoPanel : SubPanel
{
    /// <summary>
    /// Holds the list object handed to Open, not a copy. Sorting clears and refills it, so the
    /// caller's list also ends up in the displayed order.
    /// </summary>
    List<RiskerVo> m_Residents = new List<RiskerVo>();

    ResidentTitleSortItem m_NameTitle;
    ResidentTitleSortItem m_LevelTitle;
    ResidentTitleSortItem m_EnergyTitle;
    ResidentTitleSortItem m_HealthTitle;
    ResidentTitleSortItem m_SatiationTitle;
    ResidentTitleSortItem m_RecreationTitle;
    ResidentTitleSortItem m_HappinessTitle;

    /// <summary>
    /// Headers whose state is reset by UpdateOtherTagState when another column is sorted or the
    /// panel hides; entries are matched by PropertyType.
    /// </summary>
    List<ResidentTitleSortItem> m_TagItems = new List<ResidentTitleSortItem>();

    ScrollView<ResidentSurvivalItemSubPanel> m_ScrollView;

    protected override void Init()
    {
        base.Init();

        m_NameTitle = new ResidentTitleSortItem();
        m_LevelTitle = new ResidentTitleSortItem();
        m_EnergyTitle = new ResidentTitleSortItem();
        m_HealthTitle = new ResidentTitleSortItem();
        m_SatiationTitle = new ResidentTitleSortItem();
        m_RecreationTitle = new ResidentTitleSortItem();
        m_HappinessTitle = new ResidentTitleSortItem();

        // Each header is bound to its named child object first. Open then gives it the column it
        // sorts by and the shared click handler.
        m_NameTitle.SetDisplayObject(opLogicBase.GetGameObject("NameTitle"));
        m_LevelTitle.SetDisplayObject(opLogicBase.GetGameObject("LevelTitle"));
        m_EnergyTitle.SetDisplayObject(opLogicBase.GetGameObject("EnergyTitle"));
        m_HealthTitle.SetDisplayObject(opLogicBase.GetGameObject("HealthTitle"));
        m_SatiationTitle.SetDisplayObject(opLogicBase.GetGameObject("SatiationTitle"));
        m_RecreationTitle.SetDisplayObject(opLogicBase.GetGameObject("RecreationTitle"));
        m_HappinessTitle.SetDisplayObject(opLogicBase.GetGameObject("HappinessTitle"));

        // One delegate is shared by all seven headers. The clicked header passes itself in, so
        // TagClickHandler learns the column from item.PropertyType.
        Action<ResidentTitleSortItem> titleClickHandler = TagClickHandler;
        // The name column sorts by Id, not by the displayed name text.
        m_NameTitle.Open(TitlePropertyType.Id, titleClickHandler);
        m_LevelTitle.Open(TitlePropertyType.Level, titleClickHandler);
        m_EnergyTitle.Open(TitlePropertyType.Energy, titleClickHandler);
        m_HealthTitle.Open(TitlePropertyType.Health, titleClickHandler);
        m_SatiationTitle.Open(TitlePropertyType.Satiation, titleClickHandler);
        m_RecreationTitle.Open(TitlePropertyType.Recreation, titleClickHandler);
        m_HappinessTitle.Open(TitlePropertyType.Happiness, titleClickHandler);

        m_TagItems.Add(m_NameTitle);
        m_TagItems.Add(m_LevelTitle);
        m_TagItems.Add(m_EnergyTitle);
        m_TagItems.Add(m_EnergyTitle);
        m_TagItems.Add(m_HealthTitle);
        m_TagItems.Add(m_SatiationTitle);
        m_TagItems.Add(m_RecreationTitle);
        m_TagItems.Add(m_HappinessTitle);

        // ActorInfo is the row element of the scroll view. Each AddElm below hands one RiskerVo to
        // a row, which the row's Open reads as arg[0].
        var scrollRect = opLogicBase.GetComponent<ScrollRect>("ScrollView");
        var eleGo = opLogicBase.GetGameObject("ActorInfo");
        m_ScrollView = new ScrollView<ResidentSurvivalItemSubPanel>();
        m_ScrollView.Init(scrollRect, eleGo);
    }

    public override void Open(params object[] arg)
    {
        // arg[0] must be a List<RiskerVo>, since the cast throws for any other type. It is stored
        // before base.Open runs.
        m_Residents = (List<RiskerVo>)arg[0];

        base.Open(arg);

        // Cleared first so that reopening doesn't append rows after those from the last opening.
        // Rows follow the list's current order.
        m_ScrollView.Clear();
        for (int i = 0; i < m_Residents.Count; i++)
        {
            m_ScrollView.AddElm(m_Residents[i]);
        }
    }

    /// <summary>
    /// Builds a new ordered list with LINQ, then writes it back into m_Residents. OrderBy and
    /// OrderByDescending are stable, so residents with equal keys keep their previous relative
    /// order. For example, sorting by Level after Health leaves residents of the same level in
    /// health order.
    /// </summary>
    void UpdateSorting(TitlePropertyType propertyType, TitleSortingType sortingType)
    {
        List<RiskerVo> sortingResidents = null;
        switch (sortingType)
        {
            // Upper is ascending (smallest first) and Lower is descending. Normal matches neither
            // case and leaves sortingResidents null.
            case TitleSortingType.Upper:
                switch (propertyType)
                {
                    case TitlePropertyType.Id:
                        sortingResidents = m_Residents.OrderBy(dt => dt.Id).ToList();
                        break;
                    case TitlePropertyType.Level:
                        sortingResidents = m_Residents.OrderBy(dt => dt.Level).ToList();
                        break;
                    case TitlePropertyType.Energy:
                        sortingResidents = m_Residents.OrderBy(dt => dt.ProVo.Energy).ToList();
                        break;
                    case TitlePropertyType.Health:
                        sortingResidents = m_Residents.OrderBy(dt => dt.ProVo.Health).ToList();
                        break;
                    case TitlePropertyType.Satiation:
                        sortingResidents = m_Residents.OrderBy(dt => dt.ProVo.Satiation).ToList();
                        break;
                    case TitlePropertyType.Recreation:
                        sortingResidents = m_Residents.OrderBy(dt => dt.ProVo.Recreation).ToList();
                        break;
                    case TitlePropertyType.Happiness:
                        sortingResidents = m_Residents.OrderBy(dt => dt.ProVo.Happiness).ToList();
                        break;
                }
                break;
            case TitleSortingType.Lower:
                switch (propertyType)
                {
                    case TitlePropertyType.Id:
                        sortingResidents = m_Residents.OrderByDescending(dt => dt.Id).ToList();
                        break;
                    case TitlePropertyType.Level:
                        sortingResidents = m_Residents.OrderByDescending(dt => dt.Level).ToList();
                        break;
                    case TitlePropertyType.Energy:
                        sortingResidents = m_Residents.OrderByDescending(dt => dt.ProVo.Energy).ToList();
                        break;
                    case TitlePropertyType.Health:
                        sortingResidents = m_Residents.OrderByDescending(dt => dt.ProVo.Health).ToList();
                        break;
                    case TitlePropertyType.Satiation:
                        sortingResidents = m_Residents.OrderByDescending(dt => dt.ProVo.Satiation).ToList();
                        break;
                    case TitlePropertyType.Recreation:
                        sortingResidents = m_Residents.OrderByDescending(dt => dt.ProVo.Recreation).ToList();
                        break;
                    case TitlePropertyType.Happiness:
                        sortingResidents = m_Residents.OrderByDescending(dt => dt.ProVo.Happiness).ToList();
                        break;
                }
                break;
        }

        // sortingResidents is null for Normal or for a property with no case, such as
        // TitlePropertyType.Null. The list then keeps its order, but headers and rows are still
        // refreshed.
        if (sortingResidents != null)
        {
            m_Residents.Clear();
            m_Residents.AddRange(sortingResidents);
        }

        // The clicked header keeps its new state, and each header for another column drops back to
        // Normal.
        UpdateOtherTagState(propertyType);

        // Rows are rebuilt from scratch rather than reordered, so each row's Open runs again and
        // rereads its actor.
        m_ScrollView.Clear();
        for (int i = 0; i < m_Residents.Count; i++)
        {
            m_ScrollView.AddElm(m_Residents[i]);
        }
    }

    /// <summary>
    /// Compares by property type, not by reference. Passing a type that no header uses resets every
    /// header.
    /// </summary>
    void UpdateOtherTagState(TitlePropertyType propertyType)
    {
        for (int i = 0; i < m_TagItems.Count; i++)
        {
            if (m_TagItems[i].PropertyType != propertyType)
            {
                m_TagItems[i].SortingType = TitleSortingType.Normal;
            }
        }
    }

    // ================================== 事件 ==================================
    void TagClickHandler(ResidentTitleSortItem item)
    {
        // The cycle is Normal to Upper, Upper to Lower, and Lower back to Upper. A click never
        // returns a header to Normal; only another header's click or Hide does that.
        switch (item.SortingType)
        {
            case TitleSortingType.Normal:
                item.SortingType = TitleSortingType.Upper;
                break;
            case TitleSortingType.Upper:
                item.SortingType = TitleSortingType.Lower;
                break;
            case TitleSortingType.Lower:
                item.SortingType = TitleSortingType.Upper;
                break;

        }
        UpdateSorting(item.PropertyType, item.SortingType);
    }
    // ================================== 事件 ==================================

    public override void Hide()
    {
        // No header is opened with TitlePropertyType.Null, so every header returns to Normal and
        // the next opening starts unsorted.
        UpdateOtherTagState(TitlePropertyType.Null);

        m_ScrollView.Clear();

        base.Hide();
    }
}

public class ResidentSurvivalItemSubPanel : SubPanel
{
    /// <summary>
    /// Nearly invisible white used for even rows, so they look blank next to the plain white odd
    /// rows.
    /// </summary>
    static readonly Color LineColor = new Color(1f, 1f, 1f, 0.001f);

    RiskerVo m_Vo;

    Image m_Background;

    RawImage m_MaleIcon;
    RawImage m_FemaleIcon;

    GameObject m_SeeGo;

    Text m_NameText;
    Text m_LevelText;
    Text m_EnergyText;
    Text m_HealthText;
    Text m_SatiationText;
    Text m_RecreationText;
    Text m_HappinessText;

    protected override void Init()
    {
        base.Init();

        // The row's own root object carries the background Image that ScrollIndex recolors.
        m_Background = DisplayObject.GetComponent<Image>();

        m_MaleIcon = opLogicBase.GetComponent<RawImage>("SexMale");
        m_FemaleIcon = opLogicBase.GetComponent<RawImage>("SexFemale");

        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_LevelText = opLogicBase.GetComponent<Text>("LevelText");
        m_EnergyText = opLogicBase.GetComponent<Text>("EnergyText");
        m_HealthText = opLogicBase.GetComponent<Text>("HealthText");
        m_SatiationText = opLogicBase.GetComponent<Text>("SatiationText");
        m_RecreationText = opLogicBase.GetComponent<Text>("RecreationText");
        m_HappinessText = opLogicBase.GetComponent<Text>("HappinessText");

        m_SeeGo = opLogicBase.GetGameObject("SeeSign");
    }

    public override void Open(params object[] arg)
    {
        base.Open(arg);

        m_Vo = (RiskerVo)arg[0];

        UpdateActorInfo();
    }

    void UpdateActorInfo()
    {
        // Only the Id is taken from the record. Name, level and the five stats are read from the
        // ResidentActor on the map, so they can differ from the RiskerVo values the panel sorts
        // by. If no unit has that Id, the row's texts and icons are left unchanged.
        var risker = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(m_Vo.Id);
        if (risker != null)
        {
            // Only Male and Female are handled; any other value leaves both icons as they were.
            switch (risker.ResidentVo.Sex)
            {
                case SexType.Male:
                    m_MaleIcon.gameObject.SetActive(true);
                    m_FemaleIcon.gameObject.SetActive(false);
                    break;
                case SexType.Female:
                    m_MaleIcon.gameObject.SetActive(false);
                    m_FemaleIcon.gameObject.SetActive(true);
                    break;
            }

            var pro = Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor;
            m_NameText.text = risker.Name;
            m_LevelText.text = risker.Level.ToString();
            m_EnergyText.text = risker.ProVo.Energy.ToString();
            m_HealthText.text = risker.ProVo.Health.ToString();
            m_SatiationText.text = risker.ProVo.Satiation.ToString();
            m_RecreationText.text = risker.ProVo.Recreation.ToString();
            m_HappinessText.text = risker.ProVo.Happiness.ToString();
        }
    }

    /// <summary>
    /// The value's parity picks the stripe. Index 3 gives 3 % 2 = 1 and a white background, while
    /// index 0 or 2 gives LineColor. A negative odd index gives -1, which is not above 0, so it
    /// also gets LineColor.
    /// </summary>
    public override int ScrollIndex
    {
        get
        {
            return m_ScrollIndex;
        }
        set
        {
            m_ScrollIndex = value;
            if (m_ScrollIndex % 2 > 0)
            {
                m_Background.color = Color.white;
            }
            else
            {
                m_Background.color = LineColor;
            }
        }
    }

    // ================================== 事件 ==================================
    protected override void AddEvent()
    {
        base.AddEvent();
        // Only the SeeSign child reacts to clicks, the same object that ClickRespondObject
        // returns.
        UIEventListener.Get(m_SeeGo, "Click_MapDown").onClick = ClickHandler;
    }
    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        UIEventListener.Get(m_SeeGo, "Click_MapDown").onClick = null;
    }
    void ClickHandler(UnityEngine.EventSystems.PointerEventData pData)
    {
        // Closes the resident list panel first, then opens the actor panel on the StatePanel layer
        // with this row's resident Id.
        Singleton<UIManager>.Instance.Close(typeof(ResidentPanel));
        Singleton<UIManager>.Instance.Open(typeof(ActorPanel), LayerType.StatePanel, m_Vo.Id);
    }
    public override GameObject ClickRespondObject
    {
        get
        {
            return m_SeeGo;
        }
    }
    // ================================== 事件 ==================================
}

public class ResidentTitleSortItem : SubPanel
{
    static Color TextNormalColor = new Color(0.392f, 0.415f, 0.501f);
    static Color TextFocusColor = new Color(0.476f, 0.679f, 0.451f);

    static Color ArrowFocusColor = new Color(0.642f, 1f, 0.608f);

    TitlePropertyType m_PropertyType;
    TitleSortingType m_SortingType;

    Text m_Text;
    RawImage m_SortArrow;

    /// <summary>
    /// Supplied by the owning panel through Open. A null handler makes clicks do nothing.
    /// </summary>
    Action<ResidentTitleSortItem> m_Handler;

    protected override void Init()
    {
        base.Init();

        m_Text = opLogicBase.GetComponent<Text>("TitleText");
        m_SortArrow = opLogicBase.GetComponent<RawImage>("SortArrow");

        // Set only after the Text and RawImage are fetched, because the setter writes to both and
        // would hit null references otherwise.
        SortingType = TitleSortingType.Normal;
    }

    public override void Open(params object[] arg)
    {
        // arg[0] is the column and arg[1] the click callback. Both are stored before base.Open,
        // and the state is reset afterwards so each opening starts unsorted.
        m_PropertyType = (TitlePropertyType)arg[0];
        m_Handler = (Action<ResidentTitleSortItem>)arg[1];

        base.Open(arg);

        SortingType = TitleSortingType.Normal;
    }

    // ================================== 事件 ==================================
    protected override void AddEvent()
    {
        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = ClickHandler;
    }
    protected override void RemoveEvent()
    {
        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = null;
    }
    void ClickHandler(UnityEngine.EventSystems.PointerEventData pData)
    {
        if (m_Handler != null)
        {
            // Passes itself, so the one shared handler can tell which column was clicked.
            m_Handler(this);
        }
    }
    // ================================== 事件 ==================================

    public TitleSortingType SortingType
    {
        get
        {
            return m_SortingType;
        }
        set
        {
            m_SortingType = value;

            // Normal hides the arrow and restores the plain text color. Upper turns the arrow 180
            // degrees about Z, while Lower leaves it unrotated; both use the focus colors.
            switch (m_SortingType)
            {
                case TitleSortingType.Normal:
                    m_SortArrow.gameObject.SetActive(false);
                    m_SortArrow.color = Color.white;
                    m_Text.color = TextNormalColor;
                    break;
                case TitleSortingType.Upper:
                    m_SortArrow.gameObject.SetActive(true);
                    m_SortArrow.transform.eulerAngles = new Vector3(0, 0, 180);
                    m_SortArrow.color = ArrowFocusColor;
                    m_Text.color = TextFocusColor;
                    break;
                case TitleSortingType.Lower:
                    m_SortArrow.gameObject.SetActive(true);
                    m_SortArrow.transform.eulerAngles = Vector3.zero;
                    m_SortArrow.color = ArrowFocusColor;
                    m_Text.color = TextFocusColor;
                    break;
            }
        }
    }
    public TitlePropertyType PropertyType
    {
        get
        {
            return m_PropertyType;
        }
    }
}
