/*
 * Sends the actor toward the building the material is fetched from, m_Vo.MaterialItemFromBuildId.
 * A zero or negative id means nothing has to be fetched: IsValid passes and Execute completes at
 * once without moving. Otherwise the building must exist, be valid and yield a non-empty path, or
 * IsValid fails and Execute breaks off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 搬东西的行为解析器
/// </summary>
public class MoveToMaterialBuildBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        if (m_Vo.MaterialItemFromBuildId > 0)
        {
            BuildProxy materialBuild =
                Model<BuildModel,BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            if (materialBuild == null || !materialBuild.IsValid)
            {
                return false;
            }
            
            List<Vector3> materialPos = materialBuild.FindPath(m_Actor.Position, true, m_Vo.IsPathOffset);
            if (materialPos == null || materialPos.Count <= 0)
            {
                return false;
            }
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

        if (m_Vo.MaterialItemFromBuildId > 0)
        {
            BuildProxy materialBuild =
                Model<BuildModel,BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            if (materialBuild == null || !materialBuild.IsValid)
            {
                BreakOff();
                return;
            }
            
            List<Vector3> materialPos = materialBuild.FindPath(m_Actor.Position, false, true);
            if (materialPos == null || materialPos.Count <= 0)
            {
                BreakOff();
                return;
            }
            
            // The path is queued and the move started, and Execute returns here, so the Complete
            // at the end is reached only when there is no source building.
            AddPath(materialPos);
            StartMove();
            return;
        }
        
        Complete();
    }
}
