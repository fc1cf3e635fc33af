/*
 * One worker row in the selection list. Open takes a RiskerVo and an optional state-description
 * function, then fills the row from the ResidentActor on the map with that id. IsSelect shows or
 * hides the check mark and highlight bar, and ScrollIndex gives alternating row backgrounds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class WorkerSelectSubPanel : SubPanel
{
    /// <summary>
    /// Almost fully transparent white, used as the background of even rows.
    /// </summary>
    private static readonly Color LineColor = new Color(1F, 1F, 1F, 0.001F);
    protected override void Init()
    {
        base.Init();
        m_Background = DisplayObject.GetComponent<Image>();
        m_MaleIcon = opLogicBase.GetComponent<RawImage>("SexMale");
        m_FemaleIcon = opLogicBase.GetComponent<RawImage>("SexFemale");
        m_CheckBoxOn = opLogicBase.GetComponent<RawImage>("CheckBoxOn");
        m_SelectBar = opLogicBase.GetComponent<Image>("SelectBar");
        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_LevelText = opLogicBase.GetComponent<Text>("LevelText");
        m_BattleAbilityText = opLogicBase.GetComponent<Text>("BattleAbilityText");
        m_WorkAbilityText = opLogicBase.GetComponent<Text>("WorkAbilityText");
        m_ExploreAbilityText = opLogicBase.GetComponent<Text>("ExploreAbilityText");
        m_ResearchAbilityText = opLogicBase.GetComponent<Text>("ResearchAbilityText");
        m_StateText = opLogicBase.GetComponent<Text>("StateText");
        // Puts the checkbox and bar in the unselected state through the property setter.
        IsSelect = false;
    }

    public override void Open(params object[] arg)
    {
        base.Open(arg);
        m_Vo = (RiskerVo)arg[0];
        // The second argument is optional; when it is absent or null, GetStateDesc falls back to
        // ActorProUtils.
        m_GetDescFunc = (arg.Length >= 2) ? (Func<ResidentActor, string>)arg[1] : null;
        UpdateActorInfo();
        // Each Open starts unselected; WorkerSelectPanel sets IsSelect afterwards for preselected
        // workers.
        IsSelect = false;
    }

    private void UpdateActorInfo()
    {
        var actor = MapManager.Instance.GetUnit<ResidentActor>(m_Vo.Id);
        // If no actor with this id is on the map, the row keeps whatever text and icons it had
        // before.
        if (actor != null)
        {
            // Only Male and Female change the icons; any other value leaves both as they were.
            switch (actor.ResidentVo.Sex)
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

            m_NameText.text = actor.Name;
            m_LevelText.text = "Lv." + actor.Level;
            // Shows the current value followed by the base value in coloured brackets, so 12 with
            // base 10 gives 12(10).
            m_BattleAbilityText.text = actor.ProVo.BattleAbility + ColorUtils.SetTextColor("(" + actor.BaseProVo.BaseBattleAbility + ")", "#D0FF4C");
            m_WorkAbilityText.text = actor.ProVo.WorkAbility + ColorUtils.SetTextColor("(" + actor.BaseProVo.BaseWorkAbility + ")", "#D0FF4C");
            m_ExploreAbilityText.text = actor.ProVo.ExploreAbility + ColorUtils.SetTextColor("(" + actor.BaseProVo.BaseExploreAbility + ")", "#D0FF4C");
            m_ResearchAbilityText.text = actor.ProVo.ResearchAbility + ColorUtils.SetTextColor("(" + actor.BaseProVo.BaseResearchAbility + ")", "#D0FF4C");
            m_StateText.text = GetStateDesc(actor);
        }
    }

    private string GetStateDesc(ResidentActor actor)
    {
        if (m_GetDescFunc != null) return m_GetDescFunc.Invoke(actor);

        return ActorProUtils.GetWorkerStateDesc(actor);
    }

    public bool IsSelect
    {
        get { return m_IsSelect; }
        set
        {
            m_IsSelect = value;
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
            // Odd indices get a white background and even ones LineColor: index 3 is white, index
            // 4 nearly clear.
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

    public RiskerVo Vo { get { return m_Vo; } }

    private RiskerVo m_Vo;
    private Func<ResidentActor, string> m_GetDescFunc;

    private Image m_Background;
    private Image m_SelectBar;
    private RawImage m_MaleIcon;
    private RawImage m_FemaleIcon;
    private RawImage m_CheckBoxOn;
    private Text m_NameText;
    private Text m_LevelText;
    private Text m_BattleAbilityText;
    private Text m_WorkAbilityText;
    private Text m_ExploreAbilityText;
    private Text m_ResearchAbilityText;
    private Text m_StateText;

    private bool m_IsSelect;
}
