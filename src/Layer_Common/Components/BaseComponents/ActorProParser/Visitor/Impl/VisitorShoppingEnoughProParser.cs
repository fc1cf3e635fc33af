//======================================================
// 用途:是否购物已充足
//======================================================


public class VisitorShoppingEnoughProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Non-visitors give 0; otherwise 1 exactly when VisitorModel.IsShoppingEnough accepts the
        // visitor's shopping count.
        VisitorActor visitor = actor as VisitorActor;

        // 达到购物数量
        if (visitor != null && Model<VisitorModel, VisitorModelEventType>.Instance.IsShoppingEnough(visitor.VisitorShoppingCount))
        {
            return 1;
        }
        return 0;
    }
}
