/// <summary>
/// Sends a resident home. It is valid only when the home id is positive, that building still exists
/// and the resident isn't already inside it. The target is written only on the first valid check;
/// Execute completes if the target still exists and breaks off otherwise.
/// </summary>
public class InitGoHomeInfoBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        var toId = GetActor<ResidentActor>().Home;
        if (toId <= 0 || !Model<BuildModel, BuildModelEventType>.Instance.HasBuild(toId)) {
            return false;
        }

        if (GetActor<ResidentActor>().EntryBuildId.Equals(toId)) {
            return false;
        }

        if (!m_Vo.IsInit) {
            m_Vo.ToBuildId = toId;
            m_Vo.IsInit = true;
        }

        return true;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        if (m_Vo.ToBuildId > 0 && Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_Vo.ToBuildId)) {
            Complete();
        } else {
            BreakOff();
        }
    }

}
