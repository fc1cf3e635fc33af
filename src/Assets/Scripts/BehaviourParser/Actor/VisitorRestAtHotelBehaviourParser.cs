/// <summary>
/// 在酒店休息行为解析器
/// </summary>
public class VisitorRestAtHotelBehaviourParser : TimeProgressBehaviourParser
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

        VisitorActor vActor = m_Actor as VisitorActor;
        BuildProxy hotel = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(vActor.Home);
        // The visitor is entered into its home building before the rest timer starts.
        hotel.Entry(m_Actor.Id);
        
        StartTime(RestTime);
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
        // WorkProgress is left at 1 when the rest finishes, while Stop and BreakOff reset it to 0.
        m_Actor.WorkProgress = 1;

        VisitorActor vActor = m_Actor as VisitorActor;
        VisitorGroupVo vo =
            Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(vActor.VisitorVo.Hotel);
        // The Contains check keeps a visitor from being counted twice.
        if (!vo.CompleteVisitors.Contains(vActor.Id))
        {
            vo.CompleteVisitors.Add(vActor.Id);
        }

        // Once every visitor in the group has rested, each completed visitor is sent
        // VisitorReadyToLeave. In a group of three, the third to finish triggers the event for all
        // three.
        if (vo.CompleteVisitors.Count >= vo.Visitors.Count)
        {
            long[] visitors = vo.CompleteVisitors.ToArray();
            for (int i = 0, len = visitors.Length; i < len; i++)
            {
                IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(visitors[i]);
                actor.DispatchEvent(ActorProType.VisitorReadyToLeave, null);
            }
        }

        base.Complete();
    }

    /// <summary>
    /// Rest length in seconds, passed to StartTime.
    /// </summary>
    private const int RestTime = 3;//旅馆休息时间
}
