/*
 * Walks the actor to m_Vo.ToIsoPosition using a map-wide path search. IsValid always passes, so
 * the path is only tried in Execute, and a null path breaks the behaviour off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 移动到特定位置行为解析器
/// </summary>
public class MoveToIsoPositionBehaviourParser : MoveToBehaviourParser
{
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

        List<Vector3> pos = Singleton<MapManager>.Instance.FindPath(m_Actor.Position, m_Vo.ToIsoPosition, true, m_Vo.IsPathOffset);
        if (pos != null)
        {
            AddPath(pos);
            StartMove();
            return;
        }
        
        BreakOff();
    }
}
