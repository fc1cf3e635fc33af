/// <summary>
/// 游客车完成行为解析器
/// </summary>
public class VisitorBusCompleteBehaviourParser : BaseActorBehaviourParser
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

        VisitorBusActor actor = m_Actor as VisitorBusActor;
        if (actor != null)
        {
            // Removes the visitor group keyed by the bus's hotel; an actor that is not a bus
            // completes without removing anything.
            Model<VisitorModel, VisitorModelEventType>.Instance.RemoveVisitorGroup(actor.BusVo.Hotel, true);
        }
        
        Complete();
    }
}
