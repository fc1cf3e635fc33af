/// <summary>
/// Chooses the rally building where a battling actor gathers. For a positive BattleIndex with a
/// known parser, each rally building gets its distance to the battle entry position as
/// PathDistance. The list is then sorted by BuildProxy's own comparison, and only the first
/// building is tried: the behaviour is valid if the actor can reach it. The target is stored only
/// on the first valid check, and Execute only completes.
/// </summary>
public class InitGoBattleBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        if (m_Actor.BattleIndex > 0) {
            var parser = BattleManager.Instance.GetParser(m_Actor.BattleIndex);
            if (parser != null) {
                var buildings = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.Rally);
                if (buildings != null && buildings.Count > 0) {
                    for (var i = 0; i < buildings.Count; i++) {
                        var buildProxy = buildings[i];
                        buildProxy.PathDistance = VectorUtils.Distance(buildProxy.IsoPosition, parser.Config.EntryIsoPosition);
                    }

                    if (buildings.Count > 1) {
                        buildings.Sort();
                    }

                    var build = buildings[0];
                    var paths = build.FindPath(m_Actor.Position, true, true);
                    if (paths != null) {
                        if (!m_Vo.IsInit) {
                            m_Vo.ToBuildId = build.Id;
                            m_Vo.IsInit = true;
                        }

                        return true;
                    }
                }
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
