/*
 * Moves the actor toward an enemy within its view range. IsValid picks an enemy and caches its id
 * in m_SelectEnemyId. Execute looks that unit up again and, if it has vanished or died, searches
 * once more before pathing to it. Every way out (Stop, BreakOff, Complete, Recover) clears the
 * cached id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 移动到视野范围的敌人解析器
/// </summary>
public class MoveToViewRangeEnemyBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        IUnit enemy = ActorProUtils.GetValidViewRangeEnemy(m_Actor, UnitType.All);
        if (enemy != null)
        {
            m_SelectEnemyId = enemy.Id;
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
        
        // The enemy may have died or left the map between IsValid and Execute, so the cached id is
        // checked again before it is used.
        IUnit enemy = Singleton<MapManager>.Instance.GetUnit(m_SelectEnemyId);
        if (enemy == null || enemy.IsDead)
        {
            enemy = ActorProUtils.GetValidViewRangeEnemy(m_Actor, UnitType.All);
        }

        if (enemy == null)
        {
            BreakOff();
            return;
        }
        
        List<Vector3> path = Singleton<MapManager>.Instance.FindPath(m_Actor.Position, enemy.Position, true, true, true);
        if (path != null)
        {
            // Any current movement is stopped before the new path is added.
            StopMove();
            AddPath(path);
            StartMove();
            return;
        }
        
        BreakOff();
    }

    public override void Stop()
    {
        m_SelectEnemyId = 0;
        
        base.Stop();
    }

    public override void BreakOff()
    {
        m_SelectEnemyId = 0;
        
        base.BreakOff();
    }

    protected override void Complete()
    {
        m_SelectEnemyId = 0;

        base.Complete();
    }
    
    public override void Recover()
    {
        m_SelectEnemyId = 0;
        
        base.Recover();
    }

    private long m_SelectEnemyId = 0;
}
