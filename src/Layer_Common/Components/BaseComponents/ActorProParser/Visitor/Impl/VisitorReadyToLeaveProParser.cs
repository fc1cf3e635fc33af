//======================================================
// 用途:是否可以回程
//======================================================

using System;

public class VisitorReadyToLeaveProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorActor visitor = actor as VisitorActor;
        VisitorGroupVo group = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(visitor.VisitorVo.Hotel);

        // 1 once the group's completed visitors reach its visitor count, e.g. 3 of 3; the asking
        // visitor's own state is not checked.
        if (group.CompleteVisitors.Count >= group.Visitors.Count)
        {
            return 1;
        }
        return 0;
    }
}
