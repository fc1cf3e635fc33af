/// <summary>
/// 转换为空闲状态
/// </summary>
public class ToIdleActionStateBehaviourParser : BaseActorBehaviourParser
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

        // Changes the action state only when it is not already Idle; either way the behaviour
        // completes immediately.
        if (m_Actor.ActionState != ActionStateType.Idle)
        {
            m_Actor.ChangeActionState(ActionStateType.Idle);
     
            Complete();
        }
        else
        {
            Complete();
        }
    }
}
