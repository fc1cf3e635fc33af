/*
 * Sends a wild enemy toward the live Recruit building. The parser is valid only while that
 * building exists and is not dead. Execute finds a path from the actor to it and replaces any
 * current path, or breaks off when no path exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 野怪向中心建筑（太阳神庙）行进
/// </summary>
public class WildEnemyMoveToBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        return GetCenterBuild() != null;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        base.Execute();

        BuildProxy build = GetCenterBuild();
        List<Vector3> paths = build != null ? Singleton<MapManager>.Instance.FindPath(m_Actor.Position, build.Position, true, true, true) : null;
        if (paths != null)
        {
            StopMove();
            AddPath(paths);
            StartMove();
        }
        else
        {
            BreakOff();
        }
    }

    private BuildProxy GetCenterBuild()
    {
        // A dead building counts as absent, which also makes IsValid false.
        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetSingleBuild(BuildType.Recruit);
        return build != null && !build.IsDead ? build : null;
    }
}
