/// <summary>
/// Moves a visitor out of its hotel and onto the bus's leave list. IsValid passes only while fewer
/// visitors have left than the group holds and this visitor is not yet among LeaveActors. Execute
/// makes the visitor exit the hotel building, finds the group's bus unit, calls EntryToLeave for
/// this visitor and completes at once.
/// </summary>
public class VisitorEntryLeaveBusBehaviourParser : BaseActorBehaviourParser
{
    public override bool IsValid()
    {
        VisitorActor visitorActor = m_Actor as VisitorActor;
        VisitorGroupVo groupVo =
            Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(visitorActor.VisitorVo.Hotel);
        if (groupVo.Bus.LeaveActors.Count < groupVo.Visitors.Count && !groupVo.Bus.LeaveActors.Contains(visitorActor.Id))
        {
            return true;
        }

        return false;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }

        base.Execute();

        VisitorActor visitorActor = m_Actor as VisitorActor;
        BuildProxy buildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(visitorActor.VisitorVo.Hotel);
        buildProxy.Exit(visitorActor.Id);
        
        VisitorGroupVo groupVo =
            Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(visitorActor.VisitorVo.Hotel);
        VisitorBusActor busActor = Singleton<MapManager>.Instance.GetUnit<VisitorBusActor>(groupVo.Bus.Id);
        busActor.EntryToLeave(visitorActor.Id);
        
        Complete();
    }
}
