/// <summary>
/// 原地等待解析器（等待期间计入空闲时间）
/// </summary>
public class WaitBehaviourParser : BaseActorBehaviourParser
{
    /// <summary>
    /// 等待时间
    /// </summary>
    protected virtual float WaitTime => RandomUtils.GetRandom(3f, 6f);

    private uint m_TimerId;
    /// <summary>
    /// Timestamp when the wait began; the elapsed time is added to the actor's IdleTime.
    /// </summary>
    private float m_StartTime;

    public override bool IsValid()
    {
        return true;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        base.Execute();

        m_Actor.PlayAction(ActionType.Idle);
        m_StartTime = Singleton<TimerHeap>.Instance.Timestamp;
        // WaitTime is read again on each Execute, so every wait here gets a fresh random 3 to 6
        // seconds.
        m_TimerId = Singleton<TimerHeap>.Instance.CallLater(WaitTime, Complete);
    }

    private void ClearTimer()
    {
        if (m_TimerId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_TimerId);
            m_TimerId = 0;
        }
        // Idle time is added only while executing. Example: a wait started at 10 and stopped at
        // 14.5 adds 4.5.
        if (m_Actor != null && m_IsExecuting)
        {
            m_Actor.IdleTime += Singleton<TimerHeap>.Instance.Timestamp - m_StartTime;
        }
    }

    public override void Stop()
    {
        ClearTimer();
        base.Stop();
    }

    public override void BreakOff()
    {
        ClearTimer();
        base.BreakOff();
    }

    protected override void Complete()
    {
        // The timer has already fired, so its id is zeroed first and ClearTimer does not remove it
        // again.
        m_TimerId = 0;
        ClearTimer();
        base.Complete();
    }

    public override void Recover()
    {
        ClearTimer();
        base.Recover();
    }
}
