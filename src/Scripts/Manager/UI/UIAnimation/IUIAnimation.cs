/*
 * Contract for a panel's open and close animations, with optional completion callbacks and a Stop
 * that can reset.
 */
using System;

/// <summary>
/// 界面开关动画（挂在界面预设上，Awake时关联到所属界面）
/// </summary>
public interface IUIAnimation
{
    bool Enabled { get; set; }
    bool IsPlayOpenAnimation { get; }
    bool IsPlayCloseAnimation { get; }
    void DoOpen(Action callback = null);
    void DoClose(Action callback = null);
    void Stop(bool isReset = false);
}
