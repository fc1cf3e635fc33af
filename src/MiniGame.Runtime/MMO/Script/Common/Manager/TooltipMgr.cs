/*
 * Shows and hides tooltip text in one TooltipPanel on the tooltip layer. When the panel is closed,
 * Show opens it through UIManager and passes the text as an open argument; otherwise it reuses the
 * cached panel and calls ShowTip.
 */
using UnityEngine;

/// <summary>
/// Tooltip管理[UI层]
/// </summary>
public class TooltipMgr : Singleton<TooltipMgr>
{
    private System.Type m_PanelType = typeof(TooltipPanel);
    private TooltipPanel m_Panel;
    /// <summary>
    /// 显示弹出信息
    /// </summary>
    /// <param name="info"></param>
    public void Show(string info)
    {
        if (!UIManager.Instance.IsOpen(m_PanelType))
        {
            m_Panel = UIManager.Instance.Open(m_PanelType, LayerType.Tooltip, info) as TooltipPanel;
        }
        else
        {
            if (m_Panel != null)
            {
                m_Panel.ShowTip(info);
            }
        }
    }
    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        if (m_Panel != null)
        {
            m_Panel.HideTip();
        }
    }
}
