/// <summary>
/// Walks an actor to another unit named by ToActorId. IsValid needs a positive id, an existing unit
/// and a path found with the data's path offset flag. Execute checks all of this again but always
/// paths with the offset on; it breaks off on any failure and otherwise hands the path to the base
/// movement.
/// </summary>
public class MoveToActorBehaviourParser : MoveToBehaviourParser {
    public override bool IsValid() {
        if (m_Vo.ToActorId > 0) {
            var actor = MapManager.Instance.GetUnit(m_Vo.ToActorId);
            if (actor != null) {
                if (MapManager.Instance.FindPath(m_Actor.Position, actor.IsoPosition, true, m_Vo.IsPathOffset) != null) {
                    return true;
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

        if (m_Vo.ToActorId <= 0) {
            BreakOff();
            return;
        }

        var actor = MapManager.Instance.GetUnit(m_Vo.ToActorId);
        if (actor == null) {
            BreakOff();
            return;
        }

        var path = MapManager.Instance.FindPath(m_Actor.Position, actor.IsoPosition, true, true);
        if (path == null) {
            BreakOff();
            return;
        }

        AddPath(path);
        StartMove();
    }

}
