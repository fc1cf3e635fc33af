/*
 * Implements one tab-like toggle element with a text label, a string tag and a tint that marks
 * whether it is selected. A click on an unselected element passes it to the handler given through
 * RegisterHandler. That handler, not the button, sets IsSelect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActorToggleBtn : SubPanel, IToggleElm
{
    /// <summary>
    /// 标签文字
    /// </summary>
    private Text m_Label;

    /// <summary>
    /// 标识
    /// </summary>
    private string m_Tag;

    private Image m_Image;

    /// <summary>
    /// 是否选择
    /// </summary>
    private bool m_IsSelect;

    /// <summary>
    /// 点击处理器
    /// </summary>
    private System.Action<IToggleElm> m_SelectHandler;

    protected override void Init()
    {
        base.Init();

        m_Label = opLogicBase.GetGameObject("Text").GetComponent<Text>();
        m_Image = opLogicBase.TargetGameObj.GetComponent<Image>();
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = ClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = null;
    }

    /// <summary>
    /// Clicks on an element that is already selected are ignored, so selecting it again does not
    /// fire the handler.
    /// </summary>
    private void ClickHandler(PointerEventData data)
    {
        if (m_IsSelect)
        {
            return;
        }

        if (m_SelectHandler != null)
        {
            m_SelectHandler(this);
        }
    }

    public void RegisterHandler(System.Action<IToggleElm> clickHandler)
    {
        m_SelectHandler = clickHandler;
    }

    public bool IsSelect
    {
        get
        {
            return m_IsSelect;
        }
        set
        {
            // Selected shows the image at full white; unselected dims it to 70% grey.
            m_IsSelect = value;
            if (m_IsSelect)
            {
                m_Image.color = Color.white;
            }
            else
            {
                m_Image.color = new Color(0.7f, 0.7f, 0.7f);
            }
        }
    }

    public string Tag
    {
        get
        {
            return m_Tag;
        }
        set
        {
            m_Tag = value;
        }
    }

    /// <summary>
    /// Reads and writes the label Text directly, so Init must have run first.
    /// </summary>
    public string Label
    {
        get
        {
            return m_Label.text;
        }
        set
        {
            m_Label.text = value;
        }
    }
}
