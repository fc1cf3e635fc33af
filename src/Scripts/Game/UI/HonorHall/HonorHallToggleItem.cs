/*
 * Shows one tab entry for a game mode: Open reads the mode from its argument, labels the entry
 * with that mode's configured name and starts it unselected. The IsSelect setter then restyles the
 * label, background and arrow whenever the selection changes.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

public class HonorHallToggleItem : SubPanel, IToggleElm {
    private static readonly Color SelectTextColor = new Color(0.796f, 20.945f, 1f);
    private static readonly Color UnSelectTextColor = new Color(0.6f, 0.6f, 0.6f, 0.6f);

    private static readonly Color SelectBgColor = new Color(1f, 1f, 1f, 1f);
    private static readonly Color UnSelectBgColor = new Color(1f, 1f, 1f, 0.2f);

    private Text m_NameText;
    private Image m_ImageBg;
    private RawImage m_Arrow;
    private bool m_IsSelect;
    private GameModeType m_PageType;

    protected override void Init() {
        base.Init();
        m_NameText = opLogicBase.GetComponent<Text>("ToggleItemText");
        m_ImageBg = DisplayObject.GetComponent<Image>();
        m_Arrow = opLogicBase.GetComponent<RawImage>("ToggleArrow");
    }

    // 打开界面并初始化相关数据
    // arg[0]: GameModeType
    public override void Open(params object[] arg) {
        base.Open(arg);

        // arg[0] must be a boxed GameModeType, or the cast throws; it is kept for PageType.
        m_PageType = (GameModeType)arg[0];

        var gameModeLo = Model<UserModel, UserModelEventType>.Instance.GetGameModeLo(m_PageType);

        m_NameText.text = gameModeLo.Name;
        IsSelect = false;
    }

    public bool IsSelect
    {
        get { return m_IsSelect; }
        // Each assignment reapplies all three visuals, so setting the same value again is
        // harmless; unselected dims the background to alpha 0.2 and hides the arrow.
        set {
            m_IsSelect = value;
            m_NameText.color = m_IsSelect ? SelectTextColor : UnSelectTextColor;
            m_ImageBg.color = m_IsSelect ? SelectBgColor : UnSelectBgColor;
            m_Arrow.gameObject.SetActive(m_IsSelect);
        }
    }

    public GameModeType PageType => m_PageType;
}
