//======================================================
// 用途:是否有可购买
//======================================================

using UnityEngine;

public class VisitorShoppingValidProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorActor visitor = actor as VisitorActor;
        if (visitor == null)
        {
            return 0;
        }

        // Enough shopping already returns 1 before any search, so this parser is also true for
        // visitors who are done.
        if (Model<VisitorModel, VisitorModelEventType>.Instance.IsShoppingEnough(visitor.VisitorShoppingCount))
        {
            return 1;
        }

        // Only negative Home ids return here; a Home of 0 goes on to the build lookup.
        if (visitor.Home < 0)
        {
            return 0;
        }

        BuildProxy hotel = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(visitor.Home);
        if (hotel == null)
        {
            return 0;
        }

		Vector2Int hotelIso = hotel.IsoPosition;
        // Without the item level limit the level cap becomes 999, so any stocked item passes the
        // level test.
        int currentLevel = Model<UserModel, UserModelEventType>.Instance.GameModeLo.ItemLevelLimit ? actor.Level : 999;

        int radius = 1;
        // These starting values are overwritten on the first loop pass.
        RectInt rect = new RectInt(hotelIso.x, hotelIso.y, hotelIso.x, hotelIso.y);
        // Searches rings for radius 1 through 14, nearest first, and returns 1 on the first build
        // that qualifies.
        while (radius < 15)
        {
            rect.x = hotelIso.x - radius;
            rect.y = hotelIso.y - radius;
            // Width and height hold the maximum x and y coordinates, not sizes; e.g. hotel
            // (10,10), radius 2 scans x and y from 8 to 12.
            rect.width = hotelIso.x + radius;
            rect.height = hotelIso.y + radius;
            for (int i = rect.x; i <= rect.width; i++)
            {
                for (int j = rect.y; j <= rect.height; j++)
                {
                    // Only cells where i or j equals the minimum coordinate, or the maximum minus
                    // one, are looked up; other cells are skipped.
                    if (i == rect.x || j == rect.y || i == rect.width - 1 || j == rect.height - 1)
                    {
                        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(i, j);
                        // A build qualifies when it is valid, exporting, inside the actor's work
                        // rect and holding stock.
                        if (build != null &&
                            build.IsValid &&
                            build.IsExport &&
                            actor.IsValidWorkRect(build) &&
                            build.Store.Count > 0)
                        {
							// 判断是否包含有 有效物品
							bool containsValidItem = false;
                            // One stored item at or below the level cap is enough.
                            foreach (var kv in build.Store)
                            {
                                if (kv.Value.Lo.Level <= currentLevel)
                                {
                                    containsValidItem = true;
                                    break;
                                }
                            }

                            // The build must also be reachable: a null path from the visitor's
                            // position rejects it and the search continues.
                            if (containsValidItem && build.FindPath(visitor.Position, true, true) != null)
                            {
                                return 1;
                            }
                        }
                    }
                }
            }
            radius++;
        }

        // No qualifying build within radius 14 gives 0.
        return 0;
    }
}
