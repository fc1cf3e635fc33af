/*
 * Repairs the target building after a timed wait. Execute starts a 5-second timer shortened by the
 * actor's WorkSpeed, and Complete restores the building to full HP and runs its job task for this
 * actor. WorkProgress follows the timer and is reset on every exit.
 */
using UnityEngine;

/// <summary>
/// 修理建筑行为解析器
/// </summary>
public class RepairBuildBehaviourParser : TimeProgressBehaviourParser
{
    private const float RepairTime = 5;

    public override bool IsValid()
    {
        if (m_Actor.EntryBuildId > 0 && Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Actor.EntryBuildId) == null)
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
        if (build != null)
        {
            // With WorkSpeed 0.25 the wait is 5 / 1.25 = 4 seconds.
            StartTime(RepairTime / (1 + m_Actor.WorkSpeed));
        }
        else
        {
            BreakOff();
        }
    }
    
    protected override void ProgressHandler(float progress)
    {
        m_Actor.WorkProgress = progress;
    }
    public override void Stop()
    {
        m_Actor.WorkProgress = 0;
        base.Stop();
    }

    public override void BreakOff()
    {
        m_Actor.WorkProgress = 0;
        base.BreakOff();
    }

    protected override void Complete()
    {
        m_Actor.WorkProgress = 0;
        
        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build != null)
        {
            // HP is set to ProVo.HpMax before ExecuteJobTask runs.
            build.FixHp(build.ProVo.HpMax);
            build.ExecuteJobTask(m_Actor.Id);
        }
        
        base.Complete();
    }
}
