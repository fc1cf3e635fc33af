/*
 * Chooses a damaged building for a resident to repair and fixes that choice in the behaviour data
 * the first time one is found. Execute completes while that building exists and breaks off once it
 * is gone.
 */
using System.Collections.Generic;

public class InitRepairBuildInfoBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        if (m_Vo.IsInit) {
            return true;
        }

        var resident = GetActor<ResidentActor>();
        List<BuildProxy> buildings = null;
        using (var iter = Model<BuildModel, BuildModelEventType>.Instance.BuildStore.GetEnumerator()) {
            while (iter.MoveNext()) {
                var type = iter.Current.Value.Lo.Type;
                // Rally points and power poles are never picked for repair.
                if (type == BuildType.Rally || type == BuildType.PowerPole) {
                    continue;
                }

                if (!resident.IsValidWorkRect(iter.Current.Value)) {
                    continue;
                }

                // Buildings at full health or above are skipped.
                if (iter.Current.Value.ProVo.Hp >= iter.Current.Value.ProVo.HpMax) {
                    continue;
                }

                if (buildings == null) {
                    buildings = new List<BuildProxy>();
                }

                buildings.Add(iter.Current.Value);
                // This is the Manhattan distance on the iso grid: from (2, 3) to (5, 1) it is 3 +
                // 2 = 5. It is written after Add, which still reaches the same proxy in the list.
                iter.Current.Value.PathDistance = VectorUtils.Manhattan(resident.IsoPosition, iter.Current.Value.IsoPosition);
            }
        }

        if (buildings != null) {
            if (buildings.Count > 1) {
                // The order comes from BuildProxy's own comparison. A single entry needs no sort,
                // and index 0 is taken.
                buildings.Sort();
            }
            m_Vo.IsInit = true;
            m_Vo.ToBuildId = buildings[0].Id;
            return true;
        }

        return false;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();

        var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build != null) {
            Complete();
        } else {
            BreakOff();
        }
    }

}
