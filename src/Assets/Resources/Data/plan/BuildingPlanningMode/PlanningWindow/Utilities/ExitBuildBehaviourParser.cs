/*
 * Takes an actor out of a building. If the actor stands on a tile that can't be walked, it walks
 * to the nearest valid road tile; otherwise the behaviour finishes at once.
 * ExitBuildBehaviourParser leaves the building stored in the actor's EntryBuildId and resets the
 * actor's scale, work progress and visibility. ExitMaterialBuildBehaviourParser instead leaves the
 * material source building named in the behaviour data. Both reuse MoveToBehaviourParser's
 * movement: they queue one waypoint and call StartMove, whose updates end in Complete.
 */
using UnityEngine;

public class ExitBuildBehaviourParser : MoveToBehaviourParser {
    public override bool IsValid() {
        return true;
    }

    public override void Execute() {
        // A second call while already running returns here, so the exit steps and the waypoint are
        // not added twice.
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        m_Actor.DisplayObject.transform.localScale = Vector3.one;
        // Zero or less means the actor is in no building. The id is cleared even when the building
        // no longer exists, so the actor never stays tied to it.
        if (m_Actor.EntryBuildId > 0) {
            var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Actor.EntryBuildId);
            if (build != null) {
                build.Exit(m_Actor.Id);
            }

            m_Actor.EntryBuildId = 0;
        }

        m_Actor.WorkProgress = 0;
        m_Actor.Visible = true;
        var pos = MapManager.Instance.GetIsoPosition(m_Actor.Position);
        if (!MapManager.Instance.IsWalkabled(pos.x, pos.y)) {
            var targetPos = MapManager.Instance.GetNearValidRoadIsoPosition(m_Actor.Position, true);
            // The nearest road tile is the current tile, so there is nowhere to walk to.
            if (pos.Equals(targetPos)) {
                Complete();
                return;
            }

            var worldPos = MapManager.Instance.GetWorldPosition(targetPos) + MapUtils.GetRandomMovePositionOffset();
            // Vector3.one times the random offset adds the same amount to x, y and z of a target
            // that is already offset.
            AddNextPosition(worldPos + Vector3.one * MapUtils.GetRandomMoveOffset());
            StartMove();
        } else {
            Complete();
        }
    }

}

public class ExitMaterialBuildBehaviourParser : MoveToBehaviourParser {
    public override bool IsValid() {
        return true;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        if (m_Vo.MaterialItemFromBuildId > 0) {
            m_Actor.Visible = true;
            var buildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            if (buildProxy != null) {
                buildProxy.Exit(m_Actor.Id);
            }

            m_Actor.EntryBuildId = 0;
            var actorPosition = MapManager.Instance.GetIsoPosition(m_Actor.Position);
            var nearPosition = MapManager.Instance.GetNearValidRoadIsoPosition(m_Actor.Position, true);
            // A distance of zero means the actor already stands on the nearest road tile.
            if (Vector2Int.Distance(actorPosition, nearPosition) <= 0) {
                Complete();
                return;
            }

            var worldPosition = MapManager.Instance.GetWorldPosition(nearPosition) + MapUtils.GetRandomMovePositionOffset();
            AddNextPosition(worldPosition + Vector3.one * MapUtils.GetRandomMoveOffset());
            StartMove();
        } else {
            Complete();
        }
    }

    public override void Stop() {
        // Work progress is cleared whether the move is stopped or broken off, before the base
        // movement teardown runs.
        m_Actor.WorkProgress = 0f;
        base.Stop();
    }

    public override void BreakOff() {
        m_Actor.WorkProgress = 0f;
        base.BreakOff();
    }

}
