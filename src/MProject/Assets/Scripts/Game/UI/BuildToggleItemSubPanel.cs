/*
 * A tab for one ProduceType in the building panel's toggle row. Open reads the type from arg[0],
 * shows its localized name and starts the tab unselected. The IsSelect setter restyles the tab,
 * swapping text and background colors and showing the arrow only while selected.
 */
using UnityEngine;
using Actor;
using UnityEngine.UI;

public class BuildToggleItemSubPanel : SubPanel, IToggleElm
{
    private Text m_NameText;
    private Image m_ImageBg;
    private RawImage m_Arrow;
    private bool m_IsSelect;
    private ProduceType m_Type;
    private static readonly Color SelectTextColor = new Color(0.796f, 20.945f, 1f);
    private static readonly Color UnSelectTextColor = new Color(0.6f, 0.6f, 0.6f, 0.6f);
    private static readonly Color SelectBgColor = new Color(1, 1, 1, 1);
    /// <summary>
    /// White at 0.2 alpha, so unselected tabs look faded against the selected one.
    /// </summary>
    private static readonly Color UnSelectBgColor = new Color(1, 1, 1, 0.2f);
    protected override void Init()
    {
        base.Init();
        this.m_NameText = this.opLogicBase.GetComponent<Text>("ToggleItemText");
        this.m_ImageBg = this.DisplayObject.GetComponent<Image>();
        this.m_Arrow = this.opLogicBase.GetComponent<RawImage>("ToggleArrow");
    }

    public override void Open(params object[] arg)
    {
        base.Open(arg);
        this.m_Type = (ProduceType)arg[0];
        this.m_NameText.text = ProduceUtils.GetTypeName(this.m_Type);
        this.IsSelect = false;
    }

    public bool IsSelect
    {
        get
        {
            return this.m_IsSelect;
        }
        // There is no change check, so setting the same value reapplies the whole style.
        set
        {
            this.m_IsSelect = value;
            this.m_NameText.color = this.m_IsSelect ? SelectTextColor : UnSelectTextColor;
            this.m_ImageBg.color = this.m_IsSelect ? SelectBgColor : UnSelectBgColor;
            this.m_Arrow.gameObject.SetActive(this.m_IsSelect);
        }
    }

    public ProduceType Type
    {
        get
        {
            return this.m_Type;
        }
    }
}
