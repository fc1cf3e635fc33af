/*
 * During a battle, walks the actor along the x axis toward an enemy's x position, moving on each
 * fixed update. IsValid caches the battle parser and requires that the actor is fighting, that
 * events remain, and that the actor's local x is below the battle distance. Execute repeats these
 * checks, picks a goal and registers with UpdateManager. Every exit unregisters the handler before
 * the base class ends the behaviour.
 */
using System;
using UnityEngine;

/// <summary>
/// 战斗时，向同伴前进
/// </summary>
public class BattleGoForwardBehaviourParser : BaseActorBehaviourParser, IFixedUpdate
{
    /// <summary>
    /// Set by IsValid, read by Execute, and cleared in Recover.
    /// </summary>
    private IBattleParser m_BattleParser;
    private Vector3 m_GoalPosition = Vector3.zero;

    /// <summary>
    /// Holds +1 for friendly actors and -1 otherwise, and multiplies the step in OnFixedUpdate.
    /// </summary>
    private int m_FixFacotr = 1;

    public override bool IsValid()
    {
        if (m_Actor.BattleIndex > 0)
        {
            m_BattleParser = Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex);
            if (m_BattleParser != null && m_BattleParser.IsFighting(m_Actor.Id) && m_BattleParser.RemainEventAmount > 0 && m_Actor.LocalPosition.x < m_BattleParser.Distance)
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

        if (m_BattleParser != null && m_BattleParser.IsFighting(m_Actor.Id))
        {
            if (m_Actor.ForceType == ForceType.Friend)
            {
                m_FixFacotr = 1;
            }
            else
            {
                m_FixFacotr = -1;
            }
            if (m_BattleParser.RemainEventAmount > 0 && m_Actor.LocalPosition.x < m_BattleParser.Distance)
            {
                m_GoalPosition = GetNextPosition();
                UpdateDirection(m_GoalPosition);
                (m_Actor as IUnit).PlayAction(ActionType.Walk);
                UpdateManager.Instance.AddHandler(this);
            }
            else
            {
                BreakOff();
            }
        }
        else
        {
            BreakOff();
        }
    }

    private Vector3 GetNextPosition()
    {
        if (m_Actor.BattleIndex > 0)
        {
            var battle = Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex);
            if (battle != null)
            {
                var enemy = battle.GetAnyValidEnemy();
                if (enemy != null)
                {
                    // The goal keeps the actor's own y and z, so the movement runs in a straight
                    // line along x.
                    return new Vector3(enemy.Position.x, m_Actor.Position.y, m_Actor.Position.z);
                }
            }
        }
        // Without a battle or an enemy the current position is returned, so OnFixedUpdate finds
        // zero distance and asks again on the next frame.
        return m_Actor.Position;
    }

    public void OnFixedUpdate(float deltaTime)
    {
        // A speed of zero or less halts all progress, including the goal refresh.
        if (m_Actor.MoveSpeed > 0)
        {
            if (VectorUtils.Distance(m_Actor.Position, m_GoalPosition) > 0)
            {
                if (!m_Actor.Position.y.Equals(m_GoalPosition.y) || !m_Actor.Position.z.Equals(m_GoalPosition.z))
                {
                    //y轴位置与目标的y轴位置不等时，先对齐y轴以保证移动时为直线
                    m_Actor.Position = new Vector3(m_Actor.Position.x, m_GoalPosition.y, m_GoalPosition.z);
                }
                else
                {
                    // Example: a speed of 2, a deltaTime of 0.02 and a factor of 1 give a step of
                    // 0.04 toward the goal.
                    m_Actor.Position = VectorUtils.MoveTowards(m_Actor.Position, m_GoalPosition, m_Actor.MoveSpeed * deltaTime * m_FixFacotr);
                }
            }
            else
            {
                // Reaching the goal picks a new goal and turns the actor to face it; this handler
                // never ends the behaviour itself.
                m_GoalPosition = GetNextPosition();
                UpdateDirection(m_GoalPosition);
            }
        }
    }

    public override void Stop()
    {
        UpdateManager.Instance.RemoveHandler(this);
        base.Stop();
    }

    public override void BreakOff()
    {
        UpdateManager.Instance.RemoveHandler(this);
        base.BreakOff();
    }

    protected override void Complete()
    {
        UpdateManager.Instance.RemoveHandler(this);
        base.Complete();
    }

    public override void Recover()
    {
        UpdateManager.Instance.RemoveHandler(this);
        m_BattleParser = null;
        base.Recover();
    }
}
