/*
 * Works like entering a building, but for the building the material comes from, given by
 * MaterialItemFromBuildId. An id of zero or less means there is no such building: IsValid returns
 * true, Execute completes at once without moving, and Complete only dispatches the event.
 * Otherwise the actor walks to a point 0.2 units short of the nearest entry. On completion it is
 * hidden inside the building, or the idea state is set to Reset if the building no longer exists.
 */
using UnityEngine;

/// <summary>
/// 进入取材建筑行为解析器
/// </summary>
public class EntryMaterialBuildBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        if (m_Vo.MaterialItemFromBuildId > 0)
        {
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            if (build == null || !build.IsValid)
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
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            // Entry is refused when the building is gone, is invalid or does not accept entry from
            // the actor's position.
            if (build == null || !build.IsValid || !build.IsPrepareEntry(m_Actor.Position))
            {
                BreakOff();
                return;
            }

            Vector3 targetPos = build.GetNearEntryPosition(m_Actor.Position);
            Vector3 dir = (targetPos - m_Actor.Position).normalized;
            targetPos -= dir * 0.2f;
            AddNextPosition(targetPos);
            StartMove();
        }
        else
        {
            // Completes in the same call when there is no material building.
            Complete();
        }
    }

    protected override void Complete()
    {
        if (m_Vo.MaterialItemFromBuildId > 0)
        {
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            if (build != null)
            {
                m_Actor.Visible = false;
                m_Actor.EntryBuildId = build.Id;
                build.Entry(m_Actor.Id);
                base.Complete();
            }
            else
            {
                //建筑不存在时直接置为复位状态
                m_Vo.IdeaStateType = IdeaStateType.Reset;
                base.Complete();
            }
        }
        else
        {
            base.Complete();
        }
    }
}
