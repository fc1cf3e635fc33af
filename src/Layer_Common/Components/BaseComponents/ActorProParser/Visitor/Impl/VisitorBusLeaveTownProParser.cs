//======================================================
// 用途:是否已达到进城点
//======================================================

using System.Collections.Generic;
using UnityEngine;

public class VisitorBusLeaveTownProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorBusActor visitorBus = actor as VisitorBusActor;

        // 1 needs every group visitor counted in LeaveActors and a non-null path, e.g. 4 leave
        // actors for 4 visitors with a path found.
        VisitorGroupVo group = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(visitorBus.BusVo.Hotel);

        // A path to the bus's entry position is requested on every call; only whether it is null
        // matters.
        List<Vector3> path = Singleton<MapManager>.Instance.FindPath(visitorBus.IsoPosition, visitorBus.BusVo.EntryIsoPosition, true, true);

        // 所有游客都已下车 且已在进城点
        if (visitorBus != null &&
            visitorBus.BusVo.LeaveActors.Count >= group.Visitors.Count &&
            path != null)
        {
            // 已离开城镇
            return 1;
        }

        return 0;
    }
}
