/*
 * Displays one adventurer as a row in the exploration member picker, with a checkbox and a
 * highlight bar that follow IsSelect. Open stores the RiskerVo, fills its stats from the map unit
 * that has the same Id, and then clears the selection, so a reopened row always starts unselected.
 * The owning panel sets ScrollIndex to alternate row backgrounds and sets IsSelect as rows are
 * picked.
 */
using UnityEngine;


public class ExploreActorSelectSubPanel : SubPanel
{
    /// <summary>
    /// Background colour for rows with an even scroll index; odd rows use opaque white.
    /// </summary>
    static readonly Color LineColor = new Color(1, 1, 1, 0.001f);

    RiskerVo m_Vo;

    UnityEngine.UI.Image m_Background;
    UnityEngine.UI.RawImage m_CheckBoxOn;
    UnityEngine.UI.Image m_SelectBar;

    UnityEngine.UI.RawImage m_SexMaleIcon;
    UnityEngine.UI.RawImage m_SexFemaleIcon;
    UnityEngine.UI.Text m_NameText;
    UnityEngine.UI.Text m_LevelText;
    UnityEngine.UI.Text m_BattleAblityText;
    UnityEngine.UI.Text m_ExploreAblityText;
    UnityEngine.UI.Text m_HpText;
    UnityEngine.UI.Text m_AtkText;
    UnityEngine.UI.Text m_DefText;
    UnityEngine.UI.Text m_StateText;

    bool m_IsSelect;

    protected override void Init()
    {
        base.Init();

        // The background is the Image on the row's own root object, not on a named child.
        m_Background = DisplayObject.GetComponent<UnityEngine.UI.Image>();

        m_CheckBoxOn = opLogicBase.GetComponent<UnityEngine.UI.RawImage>("CheckBoxOn");
        m_SelectBar = opLogicBase.GetComponent<UnityEngine.UI.Image>("SelectBar");

        m_SexMaleIcon = opLogicBase.GetComponent<UnityEngine.UI.RawImage>("SexMale");
        m_SexFemaleIcon = opLogicBase.GetComponent<UnityEngine.UI.RawImage>("SexFemale");
        m_NameText = opLogicBase.GetComponent<UnityEngine.UI.Text>("NameText");
        m_LevelText = opLogicBase.GetComponent<UnityEngine.UI.Text>("LevelText");
        m_BattleAblityText = opLogicBase.GetComponent<UnityEngine.UI.Text>("BattleAbilityText");
        m_ExploreAblityText = opLogicBase.GetComponent<UnityEngine.UI.Text>("ExploreAbilityText");
        m_HpText = opLogicBase.GetComponent<UnityEngine.UI.Text>("HpText");
        m_AtkText = opLogicBase.GetComponent<UnityEngine.UI.Text>("AtkText");
        m_DefText = opLogicBase.GetComponent<UnityEngine.UI.Text>("DefText");
        m_StateText = opLogicBase.GetComponent<UnityEngine.UI.Text>("StateText");

        // Goes through the property so the checkbox and the bar are disabled too; both must
        // already be looked up at this point.
        IsSelect = false;
    }

    public override void Open(params object[] arg)
    {
        m_Vo = (RiskerVo)arg[0];

        base.Open(arg);

        UpdateActorInfo();

        IsSelect = false;
    }

    void UpdateActorInfo()
    {
        // If the map has no unit with this id, none of the fields are updated.
        ResidentActor city = MapManager.Instance.GetUnit<ResidentActor>(m_Vo.Id);
        if (city != null)
        {
            // A sex value other than Male or Female leaves both icons as they were.
            switch (city.ResidentVo.Sex)
            {
                case SexType.Male:
                    m_SexMaleIcon.gameObject.SetActive(true);
                    m_SexFemaleIcon.gameObject.SetActive(false);
                    break;

                case SexType.Female:
                    m_SexMaleIcon.gameObject.SetActive(false);
                    m_SexFemaleIcon.gameObject.SetActive(true);
                    break;
            }

            m_NameText.text = city.Name;

            m_LevelText.text = "Lv." + city.Level;
            m_BattleAblityText.text = city.ProVo.BattleAbility.ToString();
            m_ExploreAblityText.text = city.ProVo.ExploreAbility.ToString();
            m_HpText.text = city.ProVo.HpMax.ToString();
            m_AtkText.text = city.ProVo.Atk.ToString();
            m_DefText.text = city.ProVo.Def.ToString();

            m_StateText.text = ActorProUtils.GetToBattleResidentStateDesc(city);
        }
    }

    public bool IsSelect
    {
        get { return m_IsSelect; }
        set
        {
            m_IsSelect = value;

            // Only the components are enabled or disabled; their game objects stay active.
            m_CheckBoxOn.enabled = m_IsSelect;
            m_SelectBar.enabled = m_IsSelect;
        }
    }

    public override int ScrollIndex
    {
        get { return m_ScrollIndex; }
        set
        {
            m_ScrollIndex = value;
            // For example, index 3 gives 3 % 2 = 1 and a white row, while index 4 gives 0 and
            // LineColor; a negative odd index gives -1, which also gets LineColor.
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

    public RiskerVo Vo
    {
        get { return m_Vo; }
    }
}
