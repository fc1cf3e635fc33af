/// <summary>
/// Walks an actor in a battle toward that battle's entry position, and is valid only while
/// BattleIndex is positive. Execute paths to the road tile nearest the entry point. It logs a
/// warning and breaks off when no path exists, and also breaks off when the battle has no parser.
/// </summary>
public class MoveToBattleEntryPositionBehaviourParser : MoveToBehaviourParser {
    public override bool IsValid() {
        if (m_Actor.BattleIndex > 0) {
            return true;
        }
        return false;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        var parser = BattleManager.Instance.GetParser(m_Actor.BattleIndex);
        if (parser != null) {
            var nearValidPos = MapManager.Instance.GetNearValidRoadIsoPosition(m_Actor.Position, parser.Config.EntryIsoPosition, false);
            var path = MapManager.Instance.FindPath(m_Actor.Position, nearValidPos, true, m_Vo.IsPathOffset);
            if (path != null) {
                AddPath(path);
                StartMove();
            } else {
                LogMgr.Instance.LogWarning("无法前往战斗位置");
                BreakOff();
            }
        } else {
            BreakOff();
        }
    }

}
