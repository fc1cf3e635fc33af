//======================================================
// 用途:是否未进客栈
//======================================================

using System;
using UnityEngine;

public class VisitorBusToHotelProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorBusActor visitorBus = actor as VisitorBusActor;

        VisitorGroupVo group = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(visitorBus.BusVo.Hotel);

        // 1 while the bus is outside any build and fewer LeaveActors than group visitors exist,
        // e.g. 2 of 4 gives 1, 4 of 4 gives 0.
        if (visitorBus != null &&
            visitorBus.EntryBuildId <= 0 &&
            visitorBus.BusVo.LeaveActors.Count < group.Visitors.Count)
        {
            return 1;
        }

        return 0;
    }
}
