/*
 * Attacks the nearest enemy in attack range, trying the target types in the order TargetTypes
 * lists them. Execute attacks at once, or schedules a retry for the remaining time while the
 * actor's attack cooldown timestamp is still ahead of the clock. Each attack schedules Complete
 * after the actor's attack speed. One timer id is shared by both waits, and every exit path clears
 * it before the base class ends the behaviour.
 */
using UnityEngine;

public abstract class BaseAttackBehaviourParser : BaseActorBehaviourParser
{
    public abstract UnitType[] TargetTypes { get; }

    /// <summary>
    /// Holds the id of the pending TimerHeap callback; zero means nothing is scheduled.
    /// </summary>
    private uint m_TimerId;

    public override bool IsValid()
    {
        // Earlier entries in TargetTypes take priority, and the first type that has a nearby enemy
        // makes the behaviour valid.
        for (int i = 0; i < TargetTypes.Length; i++)
        {
            if (m_Actor.AttackRangeHandler.GetNearlyEnemy(TargetTypes[i]) != null)
            {
                return true;
            }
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
        ClearTimer();
        IUnit enemy = null;
        for (int i = 0; i < TargetTypes.Length; i++)
        {
            enemy = m_Actor.AttackRangeHandler.GetNearlyEnemy(TargetTypes[i]);
            if (enemy != null)
            {
                break;
            }
        }
        if (enemy != null)
        {
            // AttackCooldown is compared as a timestamp: with a cooldown of 12.5 and now at 10,
            // the retry is scheduled 2.5 later.
            float now = TimerHeap.Instance.Timestamp;
            if (m_Actor.AttackCooldown <= now)
            {
                UpdateDirection(enemy.Position);
                DoAttack(enemy);
            }
            else
            {
                m_TimerId = TimerHeap.Instance.CallLater(m_Actor.AttackCooldown - now, CoolTimeCompleteHandler);
            }
        }
        else
        {
            BreakOff();
        }
    }

    private void CoolTimeCompleteHandler()
    {
        // The timer has already fired, so its id is dropped first. The enemy is searched again
        // because the earlier one may no longer be in range.
        m_TimerId = 0;
        IUnit enemy = null;
        for (int i = 0; i < TargetTypes.Length; i++)
        {
            enemy = m_Actor.AttackRangeHandler.GetNearlyEnemy(TargetTypes[i]);
            if (enemy != null)
            {
                break;
            }
        }
        if (enemy != null)
        {
            UpdateDirection(enemy.Position);
            DoAttack(enemy);
        }
        else
        {
            BreakOff();
        }
    }

    private void DoAttack(IUnit enemy)
    {
        ClearTimer();
        m_Actor.DoAttack(enemy);
        // AtkSpeed is used as the delay before the behaviour completes.
        m_TimerId = TimerHeap.Instance.CallLater(m_Actor.ProVo.AtkSpeed, Complete);
    }

    private void ClearTimer()
    {
        if (m_TimerId > 0)
        {
            TimerHeap.Instance.RemoveTimer(m_TimerId);
            m_TimerId = 0;
        }
    }

    public override void Stop()
    {
        // Clearing first keeps a pending cooldown or completion callback from firing after the
        // behaviour has ended or been recovered.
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
        ClearTimer();
        base.Complete();
    }

    public override void Recover()
    {
        ClearTimer();
        base.Recover();
    }
}
