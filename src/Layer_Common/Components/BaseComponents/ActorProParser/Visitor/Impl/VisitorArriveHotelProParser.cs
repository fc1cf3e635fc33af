//======================================================
// 用途:是否已到达客栈
//======================================================

using System;
using UnityEngine;

public class VisitorArriveHotelProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorActor visitor = actor as VisitorActor;
        // Non-visitors return 0.
        if (visitor == null)
        {
            return 0;
        }

        // Being inside its own home build with a shopping count of zero or below counts as
        // arrived.
        if (visitor.EntryBuildId > 0)
        {
            // 有自己的房间
            if (visitor.EntryBuildId.Equals(visitor.Home) &&
                visitor.VisitorShoppingCount <= 0)
            {
                return 1;
            }
        }

        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(visitor.IsoPosition);
        // Also 1 when standing on a non-walkable map node while not inside any build; a missing or
        // walkable node gives 0.
        if (node != null && !node.Walkable && visitor.EntryBuildId <= 0)
        {
            // 沿途掠过了.... 就是末班车了; 走了十字架对角线要踩雷
            return 1;
        }

        return 0;
    }
}
