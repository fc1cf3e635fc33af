/*
 * Drives a pooled progress bar for a build's cool-down. Init binds the handler to a BuildProxy and
 * a container, subscribes to the proxy's start and complete events, and applies the current state.
 * While a cool-down runs, the handler is registered for late update and scales the Bar child's x
 * by elapsed time over total time. Recover unregisters it, hides the container and unsubscribes.
 */
using UnityEngine;

/// <summary>
/// 建筑冷却进度条（生产、拆除等）：冷却开始时显示，按进度缩放 Bar，完成时隐藏
/// </summary>
public class BuildCoolTimeHandler : IPoolInstance, ILateUpdate
{
    private BuildProxy m_Proxy;
    private Transform m_Container;
    private Transform m_Bar;

    public void Init(BuildProxy proxy, Transform container)
    {
        // Detaches from any previous proxy first, so re-initialising a pooled instance leaves no
        // handlers on the old build.
        RemoveProxyEvents();
        m_Proxy = proxy;
        m_Container = container;
        m_Bar = container.Find("Bar");
        m_Proxy.AddEventListener(BuildUpdateType.CoolTimeStart, CoolTimeStartHandler);
        m_Proxy.AddEventListener(BuildUpdateType.CoolTimeComplete, CoolTimeCompleteHandler);
        SetRunning(m_Proxy.IsCoolTimeRunning);
    }

    private void CoolTimeStartHandler(IEventListener<BuildUpdateType> target, object args)
    {
        SetRunning(true);
    }

    private void CoolTimeCompleteHandler(IEventListener<BuildUpdateType> target, object args)
    {
        SetRunning(false);
    }

    private void SetRunning(bool isRunning)
    {
        m_Container.gameObject.SetActive(isRunning);
        if (isRunning)
        {
            Singleton<UpdateManager>.Instance.AddHandler(this);
            // Draws the bar at once instead of waiting for the next late update.
            OnLateUpdate(0);
        }
        else
        {
            Singleton<UpdateManager>.Instance.RemoveHandler(this);
        }
    }

    public void OnLateUpdate(float deltaTime)
    {
        float total = m_Proxy.EndTime - m_Proxy.StartTime;
        // For example, StartTime 10, EndTime 20 and Timestamp 15 give 0.5. A zero or negative span
        // shows a full bar, and timestamps outside the span clamp to 0 or 1.
        float rate = total > 0 ? Mathf.Clamp01((Singleton<TimerHeap>.Instance.Timestamp - m_Proxy.StartTime) / total) : 1f;
        if (m_Bar != null)
        {
            m_Bar.localScale = new Vector3(rate, 1f, 1f);
        }
    }

    private void RemoveProxyEvents()
    {
        if (m_Proxy != null)
        {
            m_Proxy.RemoveEventListener(BuildUpdateType.CoolTimeStart, CoolTimeStartHandler);
            m_Proxy.RemoveEventListener(BuildUpdateType.CoolTimeComplete, CoolTimeCompleteHandler);
            m_Proxy = null;
        }
    }

    public void Impl()
    {
    }

    public void Recover()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        if (m_Container != null)
        {
            m_Container.gameObject.SetActive(false);
        }
        RemoveProxyEvents();
        m_Container = null;
        m_Bar = null;
    }
}
