/// <summary>
/// 购物休息行为解析器
/// </summary>
public class SetShoppingEnoughBehaviourParser : BaseActorBehaviourParser
{
    public override bool IsValid()
    {
        return true;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        
        base.Execute();

        VisitorActor actor = m_Actor as VisitorActor;

        if (actor != null)
        {
            // Sets the visitor's shopping count straight to the limit; an actor that is not a
            // visitor completes with no change.
            actor.VisitorShoppingCount = Model<VisitorModel, VisitorModelEventType>.Instance.VisitorShoppingLimit;
        }
        
        Complete();
    }
}
