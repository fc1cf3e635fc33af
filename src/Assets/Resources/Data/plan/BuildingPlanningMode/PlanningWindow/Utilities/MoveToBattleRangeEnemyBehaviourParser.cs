/*
 * Moves an actor horizontally toward the nearest enemy in its view range on each fixed update,
 * until its x matches the enemy's. When the current target dies it picks a new one, and it breaks
 * off when none remains. IsValid picks the target that Execute then uses, so Execute must come
 * after it.
 */
using UnityEngine;

public class MoveToBattleRangeEnemyBehaviourParser : BaseActorBehaviourParser, IFixedUpdate {
    /// <summary>
    /// This target is chosen by IsValid and replaced in OnFixedUpdate when it dies.
    /// </summary>
    private IUnit m_EnemyTarget;

    public override bool IsValid() {
        m_EnemyTarget = m_Actor.ViewRangeHandler.GetNearlyEnemy(UnitType.All);
        return m_EnemyTarget != null;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        if (m_EnemyTarget != null && !m_EnemyTarget.IsDead) {
            m_Actor.PlayAction(ActionType.Walk);
            UpdateDirection(m_EnemyTarget.Position);
            UpdateManager.Instance.AddHandler(this);
        } else {
            BreakOff();
        }
    }

    public void OnFixedUpdate(float deltaTime) {
        if (m_EnemyTarget.IsDead) {
            m_EnemyTarget = m_Actor.ViewRangeHandler.GetNearlyEnemy(UnitType.All);
            if (m_EnemyTarget == null) {
                BreakOff();
                return;
            }
            UpdateDirection(m_EnemyTarget.Position);
        }

        // Only x follows the enemy; the actor keeps its own y and z.
        var position = new Vector3(m_EnemyTarget.Position.x, m_Actor.Position.y, m_Actor.Position.z);
        if (VectorUtils.Distance(m_Actor.Position, position) > 0) {
            m_Actor.Position = VectorUtils.MoveTowards(m_Actor.Position, position, m_Actor.MoveSpeed * deltaTime);
        } else {
            Complete();
        }
    }

    /// <summary>
    /// Each way out unregisters from the update manager first, so OnFixedUpdate stops moving the
    /// actor.
    /// </summary>
    public override void Stop() {
        UpdateManager.Instance.RemoveHandler(this);
        base.Stop();
    }

    public override void BreakOff() {
        UpdateManager.Instance.RemoveHandler(this);
        base.BreakOff();
    }

    protected override void Complete() {
        UpdateManager.Instance.RemoveHandler(this);
        base.Complete();
    }

    public override void Recover() {
        UpdateManager.Instance.RemoveHandler(this);
        base.Recover();
    }

}
