/*
 * Walks the actor to the nearest entry of the target building and puts it inside. Execute breaks
 * off unless the building exists, is valid and accepts entry from the actor's position. Complete
 * hides the actor, records the building as its entry building and calls Entry. If the building is
 * gone, Complete sets the idea state to Reset instead.
 */
using UnityEngine;

/// <summary>
/// 进入建筑行为解析器
/// </summary>
public class EntryBuildBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build == null || !build.IsValid)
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

        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build == null || !build.IsValid || !build.IsPrepareEntry(m_Actor.Position))
        {
            BreakOff();
            return;
        }

        Vector3 targetPos = build.GetNearEntryPosition(m_Actor.Position);
        Vector3 dir = (targetPos - m_Actor.Position).normalized;
        // The target is pulled back 0.2 units toward the actor, so the actor stops just short of
        // the entry point.
        targetPos -= dir * 0.2f;
        AddNextPosition(targetPos);
        StartMove();
    }

    protected override void Complete()
    {
        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build != null)
        {
            m_Actor.Visible = false;
            m_Actor.EntryBuildId = build.Id;
            build.Entry(m_Actor.Id);
            // Both branches dispatch Complete; only the idea state differs.
            base.Complete();
        }
        else
        {
            //建筑不存在时直接置为复位状态
            m_Vo.IdeaStateType = IdeaStateType.Reset;
            base.Complete();
        }
    }
}
