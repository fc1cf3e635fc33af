/*
 * Tooltip that shows text near the mouse and flips sides to stay inside the canvas. Open takes the
 * text as its first argument and shows or hides it according to m_Visible. ShowTip lays out and
 * positions the box and listens for other panels opening or closing, which hide the tip through
 * HideTip; HideTip stops listening and hides the box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TooltipPanel : Panel
{
    /// <summary>
    /// Margins kept from the canvas edges, and offsets of the box from the cursor, in canvas units.
    /// </summary>
    private const float MinKeepWidth = 20.0f;
    private const float MinKeepHeight = 50.0f;
    private const float MouseOffsetX = 20.0f;
    private const float MouseOffsetY = 60.0f;

    private GameObject m_Root;
    private RectTransform m_RootTransform;
    private RectTransform m_Rect;
    private Text m_Text;
    private string m_Info;

    private bool m_Visible = true;  // 防止因为资源加载未完成导致打开后又关闭，设置为除了状态决定，第一次默认打开

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_Root = opLogicBase.GetGameObject("ToolTip");
        m_RootTransform = m_Root.GetComponent<RectTransform>();
        m_Rect = opLogicBase.GetComponent<RectTransform>("Rect");
        m_Text = opLogicBase.GetComponent<Text>("Text");

        m_Root.SetActive(false);
    }

    public override void Open(object[] args)
    {
        base.Open(args);

        if (args != null && args.Length > 0)
        {
            // With no args, the text from the previous open is reused.
            m_Info = (string)args[0];
        }
        if (string.IsNullOrEmpty(m_Info))
        {
            m_Root.SetActive(false);
        }
        else
        {
            if (m_Visible)
            {
                ShowTip(m_Info);
            }
            else
            {
                HideTip();
            }
        }
    }

    private void UIEventHandler(IEventListener<UIEventType> target, object args)
    {
        var panel = target as IPanel;
        // Any other panel opening or closing hides the tip; events from this panel itself are
        // ignored.
        if (panel != null && panel != this)
        {
            HideTip();
        }
    }

    public void ShowTip(string info)
    {
        if (string.IsNullOrEmpty(info))
        {
            m_Root.SetActive(false);
            return;
        }

        Singleton<UIManager>.Instance.AddEventListener(UIEventType.Open, UIEventHandler);
        Singleton<UIManager>.Instance.AddEventListener(UIEventType.Close, UIEventHandler);

        Singleton<AudioManager>.Instance.PlaySound("Click_MapDown");

        m_Visible = true;

        m_Text.text = info;

        m_Root.SetActive(true);
        // The layout is rebuilt right away so sizeDelta reflects the new text before positioning.
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RootTransform);
        Vector3 pos = Singleton<UIManager>.Instance.GetCanvasFitPosition(Input.mousePosition);

        float width = m_Rect.sizeDelta.x;
        float height = m_Rect.sizeDelta.y;
        float fixPosX = pos.x;
        // By default the box is centred on the cursor's x and sits above it. It moves left of the
        // cursor if its right edge plus margin passes the canvas width, e.g. x 900, width 200,
        // canvas 1000: 900 + 100 + 20 + 20 = 1040 > 1000, so x becomes 780. It moves right if its
        // left edge would reach 0, and below the cursor if it would pass the top.
        float fixPosY = pos.y + height * 0.5f + MouseOffsetY;

        if (pos.x + width * 0.5f + MouseOffsetX + MinKeepWidth > Singleton<UIManager>.Instance.CanvasSize.x)
        {
            fixPosX = pos.x - width * 0.5f - MouseOffsetX;
        }
        else
        {
            if (pos.x - width * 0.5f - MouseOffsetX - MinKeepWidth <= 0)
            {
                fixPosX = pos.x + width * 0.5f + MouseOffsetX;
            }
        }

        if (pos.y + height * 0.5f + MinKeepHeight + MouseOffsetY > Singleton<UIManager>.Instance.CanvasSize.y)
        {
            fixPosY = pos.y - height * 0.5f - MouseOffsetY;
        }

        m_Root.transform.localPosition = new Vector3(fixPosX, fixPosY);
    }

    public void HideTip()
    {
        Singleton<UIManager>.Instance.RemoveEventListener(UIEventType.Open, UIEventHandler);
        Singleton<UIManager>.Instance.RemoveEventListener(UIEventType.Close, UIEventHandler);

        Singleton<AudioManager>.Instance.PlaySound("Close_Page");

        m_Visible = false;

        if (m_Root != null)
        {
            m_Root.SetActive(false);
        }
    }
}
