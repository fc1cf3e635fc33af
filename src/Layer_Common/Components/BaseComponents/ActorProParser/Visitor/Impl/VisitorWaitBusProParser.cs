//======================================================
// 用途:是否等车
//======================================================

using System;

public class VisitorWaitBusProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorActor visitor = actor as VisitorActor;
        // The group comes from the visitor's own hotel and is read only in the home check below.
        VisitorGroupVo group = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(visitor.VisitorVo.Hotel);

        // 达到购物数量
        if (visitor != null && Model<VisitorModel, VisitorModelEventType>.Instance.IsShoppingEnough(visitor.VisitorShoppingCount))
        {
            // Enough shopping, standing in its home build and not yet in the group's
            // CompleteVisitors gives 1; once its id is added this turns to 0.
            if (visitor.EntryBuildId.Equals(visitor.Home) && !group.CompleteVisitors.Contains(visitor.Id))
            {
                return 1;
            }
        }
        return 0;
    }
}
