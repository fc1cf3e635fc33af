/// <summary>
/// 生产行为解析器
/// </summary>
public class ProduceBehaviourParser : TimeProgressBehaviourParser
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

        m_Actor.WorkProgress = 0;
        
        BuildProxy buildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        // Breaks off unless the building still exists and its current JobTask matches the
        // production this behaviour was created for.
        if (buildProxy != null && buildProxy.Vo.JobTask == m_Vo.ProduceId)
        {
            float time = 0;
            Actor.ProduceConfigLO co = Actor.ProduceConfigLO.Get(buildProxy.Vo.JobTask);
            if (co.Type == ProduceType.Research)
            {
                // Speed shortens the configured time: co.Time 10 with ResearchSpeed 0.25 gives 10
                // / 1.25 = 8 seconds.
                time = co.Time / (1 + m_Actor.ResearchSpeed);//研究速度影响研究时间
            }
            else
            {
                // Non-research production uses WorkSpeed the same way, so Time 6 with WorkSpeed
                // 0.5 gives 4 seconds.
                time = co.Time / (1 + m_Actor.WorkSpeed);//工作速度影响工作时间
            }

            StartTime(time);
        }
        else
        {
            BreakOff();
        }
    }
    
    protected override void ProgressHandler(float progress)
    {
        // Copies the clamped 0 to 1 timer progress onto the actor.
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
        
        BuildProxy build = Model<BuildModel,BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build != null)
        {
            // The building runs its job task for this actor before the base Complete runs.
            build.ExecuteJobTask(m_Actor.Id);
        }
        base.Complete();
    }
}
