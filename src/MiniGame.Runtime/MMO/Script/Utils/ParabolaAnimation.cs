/*
 * Moves a unit along a quadratic Bezier arc from a start to an end point over a set duration,
 * driven by UpdateManager. Init computes the control point, and Play resets the clock and
 * registers for updates. Each OnUpdate places the unit on the curve until it is within 0.1 of the
 * end; Complete then unregisters and calls the callback with the stored argument. Recover stops
 * the arc and drops its references so the object can be pooled.
 */
using UnityEngine;

/// <summary>
/// 弧形动画
/// </summary>
public class ParabolaAnimation : IPoolInstance, IUpdate, IMonoHandler
{
    private IUnit m_Unit;
    private Vector3 m_StartPosition;
    private Vector3 m_MidPosition;
    private Vector3 m_EndPosition;
    private float m_Duration;
    private float m_PassTime;
    /// <summary>
    /// 回调
    /// </summary>
    private System.Action<object> m_Callback;
    private object m_Args;

    /// <summary>
    /// 中点偏移
    /// </summary>
    private const float MidRate = 0.6f;

    /// <summary>
    /// 一半
    /// </summary>
    private const float Half = 0.6f;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(IUnit unit, Vector3 start, Vector3 end, float duration, System.Action<object> callback, object args = null)
    {
        m_Unit = unit;
        m_StartPosition = start;
        m_EndPosition = end;
        m_Duration = duration;
        m_Callback = callback;
        m_Args = args;
        // 单位方向向量
        Vector3 normalDirect = (m_EndPosition - m_StartPosition).normalized;
        // 距离
        float distance = (m_EndPosition - m_StartPosition).magnitude;
        // 获得rate中点向量
        Vector3 midPosition = m_StartPosition + distance * MidRate * normalDirect;
        // 获得zoom偏移向量
        Vector3 zoomDirect = Vector3.zero;
        // Directions pointing up-right or down-left push the control point toward -x,+y. Any other
        // direction, including exactly horizontal or vertical, pushes it toward +x,+y.
        if (
            (normalDirect.x > 0 && normalDirect.y > 0  ) ||
            (normalDirect.x < 0 && normalDirect.y < 0 ) )
        {
            zoomDirect = new Vector3(-Half, Half);
        }
        else
        {
            zoomDirect = new Vector3(Half, Half);
        }
        // For start (0,0,0) and end (10,0,0): the midpoint is (6,0,0), the else branch applies,
        // and the control point is (6,0,0)+(0.6,0.6,0)*10*0.6 = (9.6,3.6,0).
        m_MidPosition = midPosition + zoomDirect * distance * MidRate;
    }


    /// <summary>
    /// 开始
    /// </summary>
    public void Play()
    {
        m_PassTime = 0;
        UpdateManager.Instance.AddHandler(this);
    }

    /// <summary>
    /// 停止
    /// </summary>
    public void Stop()
    {
        UpdateManager.Instance.RemoveHandler(this);
    }

    /// <summary>
    /// 实现一帧执行
    /// </summary>
    public void OnUpdate(float deltaTime)
    {
        // Tested before moving. At t = 1 the Bezier gives exactly the end point, so completion
        // happens on the update after the unit arrives.
        if (Vector3.Distance(m_Unit.Position, m_EndPosition)<=0.1f)
        {
            Complete();
            return;
        }
        // Advances by Time.deltaTime, and the clamp holds t at 1 once the duration has passed.
        m_PassTime += Time.deltaTime;
        m_PassTime = Mathf.Min(m_PassTime, m_Duration);
        Vector3 currentPosition = Bezier(m_StartPosition, m_MidPosition, m_EndPosition, m_PassTime / m_Duration);
        m_Unit.Position = currentPosition;
    }
    private void Complete()
    {
        Stop(); 
        if (m_Callback != null)
        {
            m_Callback(m_Args);
        }
    }

    /// <summary>
    /// 二次贝塞尔插值
    /// </summary>
    private Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        Vector3 v0 = (1 - t) * p0 + t * p1;
        Vector3 v1 = (1 - t) * p1 + t * p2;
        Vector3 v2 = (1 - t) * v0 + t * v1;
        return v2;
    }

    public void Impl()
    {
    }

    public void Recover()
    {
        // Unregisters before clearing, so UpdateManager no longer calls OnUpdate while m_Unit is
        // null.
        Stop(); 
        m_Unit = null;
        m_Callback = null;
        m_Args = null;
    }
}
