//======================================================
// 用途:第一次购物完毕
//======================================================

using System;

public class VisitorShoppingCompleteProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        VisitorActor visitor = actor as VisitorActor;

        // 达到购物数量
        if (visitor != null && Model<VisitorModel, VisitorModelEventType>.Instance.IsShoppingEnough(visitor.VisitorShoppingCount))
        {
            // Shopping has reached the model's threshold and the visitor is not in its home build,
            // so 1; once back home this turns to 0.
            if (!visitor.EntryBuildId.Equals(visitor.Home))
            {
                return 1;
            }
        }
        return 0;
    }
}
