/// <summary>
/// Sends a visitor bus to its hotel. It is invalid while the actor is inside a building and valid
/// otherwise. The first check on a bus whose hotel exists stores the hotel as the target, with path
/// offset on. Execute only completes.
/// </summary>
public class InitVisitorBusToHotelInfoBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        if (m_Actor.EntryBuildId > 0) {
            return false;
        }

        if (!m_Vo.IsInit) {
            var visitorBusActor = m_Actor as VisitorBusActor;
            if (visitorBusActor != null) {
                var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(visitorBusActor.BusVo.Hotel);
                if (build != null) {
                    m_Vo.ToBuildId = build.Id;
                    m_Vo.IsPathOffset = true;
                    m_Vo.IsInit = true;
                }
            }
        }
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
