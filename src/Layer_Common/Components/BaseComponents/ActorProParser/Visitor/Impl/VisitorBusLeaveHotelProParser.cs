//======================================================
// 用途:是否已达到进城点
//======================================================

using System;
using UnityEngine;

public class VisitorBusLeaveHotelProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorBusActor visitorBus = actor as VisitorBusActor;

        // The group is looked up through the bus's hotel; 1 means the bus is inside a build and
        // its LeaveActors count has reached the group's visitor count.
        VisitorGroupVo group = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(visitorBus.BusVo.Hotel);
        // 所有游客都已下车
        if (visitorBus != null &&
            visitorBus.EntryBuildId > 0 &&
            visitorBus.BusVo.LeaveActors.Count >= group.Visitors.Count)
        {
            return 1;
        }

        return 0;
    }
}
