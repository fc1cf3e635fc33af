/*
 * Moves an actor along a queue of world-space waypoints, one fixed update at a time, and serves as
 * the base for walking behaviours. Subclasses fill the queue with AddPath or AddNextPosition and
 * then call StartMove. StartMove picks the walk animation and registers with the update manager.
 * OnFixedUpdate steps toward the front waypoint and completes when the queue is empty. Stop,
 * BreakOff, Complete and Recover all clear the queue, unregister and set the idle action.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveToBehaviourParser : BaseActorBehaviourParser, IFixedUpdate, IDrawGizmos {
    /// <summary>
    /// The front element is the next waypoint, and reached waypoints are removed from the front.
    /// </summary>
    private List<Vector3> m_Path = new List<Vector3>();

    public override bool IsValid() {
        return true;
    }

    protected void AddPath(List<Vector3> path) {
        if (path != null && path.Count > 0) {
            m_Path.AddRange(path);
        }
    }

    protected void AddNextPosition(Vector3 position) {
        m_Path.Add(position);
    }

    protected void StartMove() {
        if (m_Path.Count > 0) {
            if (m_Actor.UnitType == UnitType.Risker) {
                // For risker units the animation reflects the load: carrying an actor takes
                // priority over carrying items, which takes priority over walking empty-handed.
                if ((m_Actor as ResidentActor).IsCarryingActor()) {
                    m_Actor.PlayAction(ActionType.AidWalk);
                } else if (m_Actor.PackageItemAmount > 0) {
                    m_Actor.PlayAction(ActionType.CarryWalk);
                } else {
                    m_Actor.PlayAction(ActionType.Walk);
                }
            } else {
                m_Actor.PlayAction(ActionType.Walk);
            }

            UpdateManager.Instance.AddHandler(this);
            UpdateDirection(m_Path[0]);
            UpdateVisible();
        } else {
            // An empty queue means there is nothing to walk, so the behaviour ends at once.
            Complete();
        }
    }

    protected void StopMove() {
        m_Path.Clear();
        UpdateManager.Instance.RemoveHandler(this);
        m_Actor.PlayAction(ActionType.Idle);
    }

    public void OnFixedUpdate(float deltaTime) {
        if (m_Path != null && m_Path.Count > 0) {
            var position = m_Path[0];
            // A waypoint closer than one frame's step is snapped to. At speed 2 and 0.02 s the
            // step is 0.04, so a point 0.03 away is reached and dropped.
            if (VectorUtils.Distance(m_Actor.Position, position) < (m_Actor.MoveSpeed * deltaTime)) {
                m_Actor.Position = position;
                m_Path.RemoveAt(0);
                if (m_Path.Count > 0) {
                    UpdateDirection(m_Path[0]);
                    UpdateVisible();
                } else {
                    UpdateVisible();
                    Complete();
                }
            } else {
                m_Actor.Position = Vector3.MoveTowards(m_Actor.Position, position, m_Actor.MoveSpeed * deltaTime);
            }
        } else {
            UpdateVisible();
            Complete();
        }
    }

    public void OnDrawGizmos() {
        if (m_Path.Count > 0) {
            Gizmos.color = Color.green;
            var position = m_Path[0];
            Gizmos.DrawLine(m_Actor.Position, position);
            var length = m_Path.Count;
            if (length > 1) {
                for (var i = 0; i < length - 1; i++) {
                    Gizmos.DrawLine(m_Path[i], m_Path[i + 1]);
                    Gizmos.DrawSphere(m_Path[i], 0.05f);
                }
            }
        }
    }

    public override void Stop() {
        StopMove();
        base.Stop();
    }

    public override void BreakOff() {
        StopMove();
        base.BreakOff();
    }

    protected override void Complete() {
        StopMove();
        base.Complete();
    }

    public override void Recover() {
        StopMove();
        base.Recover();
    }

}
