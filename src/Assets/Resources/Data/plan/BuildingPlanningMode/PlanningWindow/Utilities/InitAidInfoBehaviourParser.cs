/// <summary>
/// Decides whether an actor should take an aid job and, if so, fills the behaviour data once. It
/// refuses while the actor is in battle, when no aid job exists, when the data is already
/// initialized, or when no fallen actors are listed. It walks the fallen actors, skipping any that
/// are missing or unreachable, and takes an aid job for the first reachable one. The resident
/// returned by TakeAidJob, not the looped actor, becomes the target actor, and that resident's home
/// becomes the target building. Execute only completes.
/// </summary>
public class InitAidInfoBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        if (m_Actor.BattleIndex > 0) {
            return false;
        }

        if (!Model<JobModel, BaseModelEvent>.Instance.HasAidJob()) {
            return false;
        }

        if (m_Vo.IsInit) {
            return false;
        }

        var fallDownActors = Model<JobModel, BaseModelEvent>.Instance.GetFallDownActors();
        if (fallDownActors == null || fallDownActors.Count <= 0) {
            return false;
        }

        for (var i = 0; i < fallDownActors.Count; i++) {
            var actor = MapManager.Instance.GetUnit<IActor>(fallDownActors[i]);
            if (actor == null) {
                continue;
            }

            var path = MapManager.Instance.FindPath(m_Actor.Position, actor.IsoPosition, true, true);
            if (path == null) {
                continue;
            }

            m_Vo.ToActorId = Model<JobModel, BaseModelEvent>.Instance.TakeAidJob(m_Actor.Id);
            var resident = MapManager.Instance.GetUnit<ResidentActor>(m_Vo.ToActorId);
            if (resident != null && resident.Home > 0) {
                m_Vo.ToBuildId = resident.Home;
                m_Vo.IsInit = true;
                m_Vo.IsAid = true;
                return true;
            }
        }

        return false;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        Complete();
    }

}
