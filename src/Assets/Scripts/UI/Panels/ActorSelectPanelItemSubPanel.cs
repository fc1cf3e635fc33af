/*
 * Draws one resident as a selectable row in a list of members to send into battle, and reports
 * clicks to its owner. Open takes the member data and a selection callback, then reads the live
 * map actor by id to fill in name, level, battle ability, HP, attack, defence and state. A click
 * only calls the callback. The owner decides the selection and sets IsSelect, which switches the
 * mark and the background colour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 上阵成员列表项子面板
/// </summary>
public class ActorSelectPanelItemSubPanel : SubPanel
{
    /// <summary>
    /// 上阵成员数据
    /// </summary>
    private RiskerVo m_Vo;

    /// <summary>
    /// 背景图容器
    /// </summary>
    private Image m_Background;

    /// <summary>
    /// 选择标记图片
    /// </summary>
    private RawImage m_SelectSign;

    /// <summary>
    /// 成员名称文本字段
    /// </summary>
    private Text m_NameText;

    /// <summary>
    /// 成员等级文本字段
    /// </summary>
    private Text m_LevelText;

    /// <summary>
    /// 成员战斗力文本字段
    /// </summary>
    private Text m_AblityText;

    /// <summary>
    /// 成员最大HP文本字段
    /// </summary>
    private Text m_HpText;

    /// <summary>
    /// 成员攻击力文本
    /// </summary>
    private Text m_AtkText;

    /// <summary>
    /// 成员防御力文本
    /// </summary>
    private Text m_DefText;

    /// <summary>
    /// 成员状态文本字段
    /// </summary>
    private Text m_StateText;

    /// <summary>
    /// 是否选中
    /// </summary>
    private bool m_IsSelect;

    /// <summary>
    /// 挑选成员回调
    /// </summary>
    private System.Action<ActorSelectPanelItemSubPanel> m_SelectHandler;

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Init()
    {
        base.Init();

        // The background is the Image on the row's own root object, and IsSelect recolours it.
        m_Background = DisplayObject.GetComponent<Image>();
        m_SelectSign = opLogicBase.GetGameObject("SelectSign").GetComponent<RawImage>();
        m_NameText = opLogicBase.GetGameObject("NameText").GetComponent<Text>();
        m_LevelText = opLogicBase.GetGameObject("LevelText").GetComponent<Text>();
        m_AblityText = opLogicBase.GetGameObject("AblityText").GetComponent<Text>();
        m_HpText = opLogicBase.GetGameObject("HpText").GetComponent<Text>();
        m_AtkText = opLogicBase.GetGameObject("AtkText").GetComponent<Text>();
        m_DefText = opLogicBase.GetGameObject("DefText").GetComponent<Text>();
        m_StateText = opLogicBase.GetGameObject("StateText").GetComponent<Text>();

        // Starts unselected, which also sets the first background colour and hides the mark; this
        // needs the lookups above to have run.
        IsSelect = false;
    }

    /// <summary>
    /// 打开
    /// </summary>
    /// <param name="arg">上阵成员数据，挑选成员回调</param>
    public override void Open(params object[] arg)
    {
        // arg[0] must be a RiskerVo and arg[1] the callback; both are stored before base.Open and
        // UpdateActorInfo use them.
        m_Vo = (RiskerVo)(arg[0]);
        m_SelectHandler = (System.Action<ActorSelectPanelItemSubPanel>)(arg[1]);

        base.Open(arg);

        UpdateActorInfo();
    }

    /// <summary>
    /// 点击回调
    /// </summary>
    private void ClickHandler(PointerEventData eData)
    {
        if (m_SelectHandler != null)
        {
            // The row passes itself, so the owner can read Vo and set IsSelect.
            m_SelectHandler(this);
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();

        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = ClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = null;
    }
    
    /// <summary>
    /// 更新信息
    /// </summary>
    private void UpdateActorInfo()
    {
        // Values come from the live actor on the map, not from m_Vo. If no actor has that id, the
        // texts keep what they showed before, such as a previous member's values.
        ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(m_Vo.Id);
        if (actor != null)
        {
            m_NameText.text = actor.Name;
            // The level shows as Lv. followed by the number, for example Lv.12.
            m_LevelText.text = "Lv." + actor.Level;
            m_AblityText.text = actor.ProVo.BattleAbility.ToString();
            m_HpText.text = actor.ProVo.HpMax.ToString();
            m_AtkText.text = actor.ProVo.Atk.ToString();
            m_DefText.text = actor.ProVo.Def.ToString();
            m_StateText.text = ActorProUtils.GetToBattleResidentStateDesc(actor);
        }
    }

    public bool IsSelect
    {
        get
        {
            return m_IsSelect;
        }
        set
        {
            m_IsSelect = value;
            m_SelectSign.enabled = m_IsSelect;
            // Selected rows get opaque green; unselected rows get black at 40% alpha.
            if (m_IsSelect)
            {
                m_Background.color = new Color(0f, 0.7f, 0f, 1f);
            }
            else
            {
                m_Background.color = new Color(0f, 0f, 0f, 0.4f);
            }
        }
    }

    public RiskerVo Vo
    {
        get
        {
            return m_Vo;
        }
    }
}
