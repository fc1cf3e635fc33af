/*
 * Picks a shop for a visiting resident by searching outward from its home on the iso grid, one
 * ring per radius from 1 to 14. It stops at the first radius that yields any candidate. A
 * candidate is a valid export building inside the actor's work rect whose store holds at least one
 * item at or below the level cap. The nearest candidate by Manhattan distance from home becomes
 * the target, and an item from it between level 0 and the cap becomes the item to buy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InitVisitorShoppingInfoBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        if (m_Vo.IsInit) {
            return true;
        }

        var resident = GetActor<ResidentActor>();
        // Without an existing home building there is no search centre, so the behaviour is not
        // valid.
        var fromBuild = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(resident.Home);
        if (fromBuild == null) {
            return false;
        }

        var iso = fromBuild.IsoPosition;
        var maxLevel = Model<UserModel, UserModelEventType>.Instance.GameModeLo.ItemLevelLimit ? resident.Level : 999;
        List<BuildProxy> list = null;
        var searchRadius = 1;
        // The rect's width and height fields hold the right and top coordinates, not sizes. For a
        // home at (10, 10) and radius 1, the loops run x and y from 9 to 11 inclusive.
        var searchRect = new RectInt(iso.x, iso.y, iso.x, iso.y);
        while (searchRadius < 15) {
            searchRect.x = iso.x - searchRadius;
            searchRect.y = iso.y - searchRadius;
            searchRect.width = iso.x + searchRadius;
            searchRect.height = iso.y + searchRadius;
            for (var i = searchRect.x; i <= searchRect.width; i++) {
                for (var j = searchRect.y; j <= searchRect.height; j++) {
                    // 只搜境循环边缘
                    if (i != searchRect.x && j != searchRect.y && i != searchRect.width - 1 && j != searchRect.height - 1) {
                        continue;
                    }

                    var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(i, j);
                    if (build == null || 
                        !build.IsValid || 
                        !build.IsExport || 
                        !m_Actor.IsValidWorkRect(build) || 
                        build.Store.Count <= 0) {
                        continue;
                    }

                    using (var iter = build.Store.GetEnumerator()) {
                        while (iter.MoveNext()) {
                            // The break below stops after the first item within the cap, so each
                            // visited tile adds its building at most once.
                            if (iter.Current.Value.Lo.Level > maxLevel) {
                                continue;
                            }

                            if (list == null) {
                                list = new List<BuildProxy>();
                            }
                            build.PathDistance = VectorUtils.Manhattan(fromBuild.IsoPosition, build.IsoPosition);
                            list.Add(build);
                            break;
                        }
                    }

                }
            }

            if (list != null && list.Count > 0) {
                if (list.Count > 1) {
                    // 距离最小
                    list = list.OrderBy(e => e.PathDistance).ToList();
                }

                var build = list[0];
                m_Vo.IsInit = true;
                m_Vo.ToBuildId = build.Id;
                m_Vo.BuyItem = build.GetAnyItem(0, maxLevel).Id;
                return true;
            }

            // This is reached only when no candidate was found at this radius. The next pass
            // widens the square by one tile each way.
            if (list != null) {
                list.Clear();
            }

            searchRadius++;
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
