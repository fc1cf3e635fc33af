/*
 * Shows one tab of the build page's type selector. Open receives a BuildPageType, Refresh writes
 * that type's localized name into the label, and the IsSelect setter recolors the text and
 * background and shows the arrow only while the tab is selected. The setter and Refresh both use
 * the references that Init looks up, so Init must run before either.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildPageTypeToggleItemSubPanel : SubPanel, IToggleElm
{
    #region UI接口变量
    private Text m_NameText;
    private Image m_ImageBg;
    private RawImage m_Arrow;
    #endregion

    #region 变量属性
    private static readonly Color SelectTextColor = new Color(0.796f, 20.945f, 1f);
    private static readonly Color UnSelectTextColor = new Color(0.6f, 0.6f, 0.6f, 0.6f);
    private static readonly Color SelectBgColor = new Color(1, 1, 1, 1);
    private static readonly Color UnSelectBgColor = new Color(1, 1, 1, 0.2f);
    
    // 是否选中状态
    private bool m_IsSelect;

    private BuildPageType m_PageType;
    #endregion

    #region 生命周期性方法
    /// <summary>
    /// Finds the label and arrow by child name. The background Image comes from the item's own root
    /// object. IsSelect and Refresh use all three.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        m_NameText = opLogicBase.GetComponent<Text>("ToggleItemText");
        m_ImageBg = this.DisplayObject.GetComponent<Image>();
        m_Arrow = opLogicBase.GetComponent<RawImage>("ToggleArrow");
    }

    public override void Open(params object[] arg)
    {
        base.Open(arg);
        // The page type must arrive boxed in arg[0], because Refresh reads it on the next line.
        m_PageType = (BuildPageType) arg[0];
        Refresh();
        // Every freshly opened tab starts unselected, and this assignment also applies the
        // unselected colors and hides the arrow.
        IsSelect = false;
    }

    public override void Refresh()
    {
        // Holds the localized label text itself, not a key. A page type with no case below leaves
        // the label empty.
        string labelKey = "";
        switch (m_PageType)
        {
            case BuildPageType.Base:
                labelKey = LaMgr.GetLa("BuildPreviewPanel_Tag_Base");
                break;
            case BuildPageType.Live:
                labelKey = LaMgr.GetLa("BuildPreviewPanel_Tag_Live");
                break;
            case BuildPageType.Produce:
                labelKey = LaMgr.GetLa("BuildPreviewPanel_Tag_Produce");
                break;
            case BuildPageType.Shop:
                labelKey = LaMgr.GetLa("BuildPreviewPanel_Tag_Shop");
                break;
            case BuildPageType.Defence:
                labelKey = LaMgr.GetLa("BuildPreviewPanel_Tag_Defence");
                break;
            case BuildPageType.Other:
                labelKey = LaMgr.GetLa("BuildPreviewPanel_Tag_Other");
                break;
            default:
                break;
        }
        m_NameText.text = labelKey;
    }
    #endregion

    #region 属性方法
    /// <summary>
    /// 是否选中状态
    /// </summary>
    public bool IsSelect
    {
        get{return m_IsSelect;}
        set
        {
            m_IsSelect = value;
            // Selected means the selected text color, a fully opaque background and a visible
            // arrow. Unselected means grey text at alpha 0.6, a background at alpha 0.2 and a
            // hidden arrow.
            m_NameText.color = m_IsSelect ? SelectTextColor : UnSelectTextColor;
            m_ImageBg.color = m_IsSelect ? SelectBgColor : UnSelectBgColor;
            m_Arrow.gameObject.SetActive(m_IsSelect);
        }
    }
    
    public BuildPageType PageType
    {
        get { return m_PageType; }
    }
    #endregion
}
