/*
 * Base class for behaviours that last a set time. A subclass calls StartTime, which registers this
 * object with UpdateManager. Each OnLateUpdate adds deltaTime, passes the clamped 0 to 1 progress
 * to ProgressHandler and, once progress reaches 1, unregisters and calls Complete. Stop, BreakOff
 * and Recover all unregister first.
 */
using UnityEngine;

/// <summary>
/// 时间进度条解析器
/// </summary>
public abstract class TimeProgressBehaviourParser : BaseActorBehaviourParser,ILateUpdate
{
    public override bool IsValid()
    {
        return true;
    }

    /// <summary>
    /// 开始进度
    /// </summary>
    protected void StartTime(float totalTime)
    {
        m_PassTime = 0;
        m_TotalTime = totalTime;
        
        Singleton<UpdateManager>.Instance.AddHandler(this);
    }
    
    /// <summary>
    /// 停止进度
    /// </summary>
    protected void StopTime()
    {
        m_PassTime = 0;
        m_TotalTime = 0;

        Singleton<UpdateManager>.Instance.RemoveHandler(this);
    }
    
    public void OnLateUpdate(float deltaTime)
    {
        m_PassTime += deltaTime;
        // With totalTime 4 and 3 seconds passed, progress is 0.75. A totalTime of 0 gives infinity
        // after the first positive deltaTime, so the behaviour completes on that update.
        float progress = m_PassTime / m_TotalTime;
        ProgressHandler(Mathf.Clamp(progress, 0, 1));

        if (progress >= 1)
        {
            StopTime();
            Complete();
        }
    }
    
    protected abstract void ProgressHandler(float progress);

    public override void Stop()
    {
        StopTime();
        base.Stop();
    }

    public override void BreakOff()
    {
        StopTime();
        
        base.BreakOff();
    }

    public override void Recover()
    {
        StopTime();
        base.Recover();
    }

    private float m_TotalTime;
    private float m_PassTime;
}
