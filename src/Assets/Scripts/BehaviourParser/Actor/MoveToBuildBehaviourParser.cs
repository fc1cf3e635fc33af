/*
 * Moves the actor along a path to the building whose id is m_Vo.ToBuildId. IsValid and Execute
 * both look up the building and ask it for a path from the actor's position. Execute passes a
 * non-empty path to AddPath and StartMove, and breaks off when the building is gone, invalid or
 * unreachable.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 移动到建筑的行为解析器
/// </summary>
public class MoveToBuildBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        BuildProxy build = Model<BuildModel,BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        // A building that exists but reports IsValid false is rejected the same way as a missing
        // one.
        if (build == null || !build.IsValid)
        {
            return false;
        }
        List<Vector3> pos = build.FindPath(m_Actor.Position, false, m_Vo.IsPathOffset);
        if (pos == null || pos.Count <= 0)
        {
            return false;
        }

        return true;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        
        base.Execute();
        
        BuildProxy build = Model<BuildModel,BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        
        if (build == null || !build.IsValid)
        {
            BreakOff();
            return;
        }
        
        List<Vector3> pos = build.FindPath(m_Actor.Position, false, true);
        if (pos == null || pos.Count <= 0)
        {
            BreakOff();
            return;
        }
        
        AddPath(pos);
        StartMove();
    }
}
