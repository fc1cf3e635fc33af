/// <summary>
/// 转换为战斗状态
/// </summary>
public class ToFightActionStateBehaviourParser : BaseActorBehaviourParser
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

        // Changes the action state only when it is not already Fight; either way the behaviour
        // completes immediately.
        if (m_Actor.ActionState != ActionStateType.Fight)
        {
            m_Actor.ChangeActionState(ActionStateType.Fight);
     
            Complete();
        }
        else
        {
            Complete();
        }
    }
}
