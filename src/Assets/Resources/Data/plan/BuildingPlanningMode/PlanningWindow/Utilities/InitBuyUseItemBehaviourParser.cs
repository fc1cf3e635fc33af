/*
 * Runs the same search as the equipment version, but for usable items. It chooses the nearest
 * reachable shop building in the actor's work rect that offers a suitable item of the idea
 * config's type, and stores the building and item on the first success. Unlike the equipment
 * search, nothing already held raises the lower bound. Execute completes when the chosen building
 * still exists and breaks off otherwise.
 */
using System.Collections.Generic;
using System.Linq;

public class InitBuyUseItemBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        if (m_Vo.IsInit) {
            return true;
        }

        var config = Actor.IdeaConfigLO.Get(m_Vo.Id);
        // A lower bound of 0 lets every item up to the cap count.
        var minLevel = 0;
        // The cap is the actor's level when the game mode limits item levels, otherwise 999.
        var maxLevel = Model<UserModel, UserModelEventType>.Instance.GameModeLo.ItemLevelLimit ? m_Actor.Level : 999;
        var dataList = Model<ItemModel, BaseModelEvent>.Instance.GetItemListFromType(config.ItemType, minLevel, maxLevel, m_Actor.Gold);
        if (dataList != null && dataList.Count > 0) {
            dataList = dataList.OrderByDescending(e => e.Lo.Level).ToList();
            var buildProxys = new List<BuildProxy>();
            for (var i = 0; i < dataList.Count; i++) {
                var data = dataList[i];
                if (data.Vo.FromBuild > 0) {
                    var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(data.Vo.FromBuild);
                    if (build != null && !buildProxys.Contains(build) && m_Actor.IsValidWorkRect(build)) {
                        build.PathDistance = m_Actor.GetWorkDistance(build);
                        buildProxys.Add(build);
                    }
                }
            }

            if (buildProxys.Count > 0) {
                // Buildings are tried nearest first by the work distance set above. The first one
                // with a path and a better item wins, and later ones are not checked.
                buildProxys = buildProxys.OrderBy(e => e.PathDistance).ToList();
                for (var i = 0; i < buildProxys.Count; i++) {
                    var build = buildProxys[i];
                    var path = build.FindPath(m_Actor.Position, true, true);
                    if (path == null) {
                        continue;
                    }

                    var betterItem = Model<ItemModel, BaseModelEvent>.Instance.GetBetterItemFromBuild(config.ItemType, build, minLevel, maxLevel, m_Actor as RiskerActor);
                    if (betterItem != null) {
                        m_Vo.IsInit = true;
                        m_Vo.ToBuildId = build.Id;
                        m_Vo.BuyItem = betterItem.Id;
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

        var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build != null) {
            Complete();
        } else {
            BreakOff();
        }
    }

}
