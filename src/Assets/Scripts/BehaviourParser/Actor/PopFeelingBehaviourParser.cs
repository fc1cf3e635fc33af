/*
 * Shows a feeling bubble over a RiskerActor and keeps the behaviour running for Duration seconds.
 * IsValid requires the actor to be out of battle, not rescued and past its ThinkTimeCd timestamp.
 * Execute renews the cooldown, picks a feeling and calls ThinkPop, then uses the inherited timer
 * so Complete fires after 2 seconds.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 弹出心情解析器
/// </summary>
public class PopFeelingBehaviourParser : TimeProgressBehaviourParser
{
    private const float Duration = 2.0f;
    private const float Cd = 15.0f;

    public override bool IsValid()
    {
        RiskerActor actor = GetActor<RiskerActor>();
        if (actor != null && actor.BattleIndex <= 0 && !actor.IsRescued && Singleton<TimerHeap>.Instance.Timestamp > actor.ThinkTimeCd)
        {
            return true;
        }
        
        return false;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        
        base.Execute();
        
        RiskerActor actor = GetActor<RiskerActor>();
        if (actor == null)
        {
            BreakOff();
            return;
        }
        
        // The cooldown is renewed before the remaining checks, so it restarts even when the
        // behaviour then breaks off.
        actor.UpdateThinkCd();

        if (actor.BattleIndex > 0)
        {
            BreakOff();
            return;
        }

        ActorFeelingType type = actor.GetValidFeeling();
        if (type == ActorFeelingType.No)
        {
            BreakOff();
            return;
        }
        
        actor.ThinkPop(type,Duration,Cd);
        
        StartTime(Duration);
    }

    /// <summary>
    /// Progress values are ignored here.
    /// </summary>
    protected override void ProgressHandler(float progress)
    {
        
    }

    /// <summary>
    /// 退出
    /// </summary>
    public override void Stop()
    {
        base.Stop();
    }
    
    /// <summary>
    /// 退出
    /// </summary>
    public override void BreakOff()
    {
        base.BreakOff();
    }
    
    /// <summary>
    /// 完成
    /// </summary>
    protected override void Complete()
    {
        base.Complete();
    }
}
