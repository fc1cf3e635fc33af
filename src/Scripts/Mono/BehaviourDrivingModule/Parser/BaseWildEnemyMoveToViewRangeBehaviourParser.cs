/*
 * Moves a wild enemy along a map path toward an enemy seen in its view range, trying target types
 * in TargetTypes order. IsValid remembers the chosen enemy's id. Execute reuses that id and only
 * searches again when the unit is missing or dead.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class BaseWildEnemyMoveToViewRangeBehaviourParser : MoveToBehaviourParser
{
    public abstract UnitType[] TargetTypes { get; }

    private long m_SelectEnemyId;

    public override bool IsValid()
    {
        for (int i = 0; i < TargetTypes.Length; i++)
        {
            var enemy = ActorProUtils.GetValidViewRangeEnemy(m_Actor, TargetTypes[i]);
            if (enemy != null)
            {
                // Cached so that Execute chases the same unit that made the behaviour valid.
                m_SelectEnemyId = enemy.Id;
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

        IUnit enemy = Singleton<MapManager>.Instance.GetUnit(m_SelectEnemyId);
        if (enemy == null || enemy.IsDead)
        {
            for (int i = 0; i < TargetTypes.Length; i++)
            {
                enemy = ActorProUtils.GetValidViewRangeEnemy(m_Actor, TargetTypes[i]);
                if (enemy != null)
                {
                    break;
                }
            }
        }

        if (enemy == null)
        {
            BreakOff();
            return;
        }

        // A null path breaks off. Otherwise the current movement is stopped before the new path is
        // queued and started.
        List<Vector3> paths = Singleton<MapManager>.Instance.FindPath(m_Actor.Position, enemy.Position, true, true, true);

        if (paths != null)
        {
            StopMove();
            AddPath(paths);
            StartMove();
        }
        else
        {
            BreakOff();
            return;
        }
    }
}
