/*
 * Sends pop-up message text to a single PopMsgPanel on the tooltip layer. The panel is opened
 * through UIManager only when it is not already open, and the reference is kept for later messages
 * and for ClearAll.
 */
using UnityEngine;

/// <summary>
/// 弹出消息提示管理[UI层]
/// </summary>
public class PopMgr : Singleton<PopMgr>
{
    private System.Type m_PanelType = typeof(PopMsgPanel);
    private PopMsgPanel m_Panel;
    /// <summary>
    /// 显示弹出信息
    /// </summary>
    /// <param name="info"></param>
    public void Show(string info)
    {
        if (!UIManager.Instance.IsOpen(m_PanelType))
        {
            m_Panel = UIManager.Instance.Open(m_PanelType, LayerType.Tooltip) as PopMsgPanel;
        }
        // If Open returns something that is not a PopMsgPanel, the as-cast gives null and the
        // message is dropped.
        if (m_Panel != null)
        {
            m_Panel.ShowPop(info);
        }
    }
    /// <summary>
    /// 清理
    /// </summary>
    public void ClearAll()
    {
        if (m_Panel != null)
        {
            m_Panel.ClearAll();
        }
    }
}
