/// <summary>
/// 原地休息行为解析器
/// </summary>
public class TakeRestBehaviourParser : TimeProgressBehaviourParser
{
    /// <summary>
    /// Number of seconds the rest lasts; no speed stat shortens it.
    /// </summary>
    private const float RestTime = 10;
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
        // Breaks off if the target building no longer exists.
        if (Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_Vo.ToBuildId))
        {
            StartTime(RestTime);
        }
        else
        {
            BreakOff();
        }
    }
    
    protected override void ProgressHandler(float progress)
    {
        // Copies the clamped timer progress onto WorkProgress.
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

        // A finished rest sets Energy to 100; Stop and BreakOff leave Energy unchanged.
        m_Actor.Energy = 100;

        base.Complete();
    }
}
