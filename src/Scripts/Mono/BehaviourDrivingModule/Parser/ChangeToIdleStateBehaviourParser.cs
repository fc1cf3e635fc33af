/// <summary>
/// 改变为闲逛状态行为解析器
/// </summary>
public class ChangeToIdleStateBehaviourParser : BaseActorBehaviourParser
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

        // Completes in the same call, so this behaviour never stays running.
        Complete();
    }

    protected override void Complete()
    {
        UpdateVisible();
        // The new idea state is written before base.Complete dispatches its event, so listeners
        // see the default state for the unit type.
        m_Vo.IdeaStateType = Singleton<IdeaManager>.Instance.GetDefaultIdeaState(m_Actor.UnitType);
        base.Complete();
    }
}
