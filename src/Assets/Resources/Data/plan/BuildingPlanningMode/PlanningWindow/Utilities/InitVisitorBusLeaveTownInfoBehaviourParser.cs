/// <summary>
/// Points a visitor bus back to its entry position once every visitor of its hotel group has left
/// and the hotel still exists. Until then it reports valid without setting a target, and after
/// initialization it reports invalid. Execute only completes.
/// </summary>
public class InitVisitorBusLeaveTownInfoBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        if (m_Vo.IsInit) {
            return false;
        }

        var actor = m_Actor as VisitorBusActor;
        var visitorGroupVo = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(actor.BusVo.Hotel);
        if (actor.BusVo.LeaveActors.Count < visitorGroupVo.Visitors.Count) {
            return true;
        }

        if (Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.BusVo.Hotel) == null) {
            return true;
        }

        m_Vo.ToIsoPosition = actor.BusVo.EntryIsoPosition;
        m_Vo.IsInit = true;
        m_Vo.IsPathOffset = true;
        return true;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        Complete();
    }

}
