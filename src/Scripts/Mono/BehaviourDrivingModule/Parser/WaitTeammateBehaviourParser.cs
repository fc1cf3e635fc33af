/// <summary>
/// 在集结点等待队友集结完毕
/// </summary>
public class WaitTeammateBehaviourParser : BaseActorBehaviourParser, ILateUpdate
{
    public override bool IsValid()
    {
        // Valid only with a positive battle index whose battle parser still exists.
        return m_Actor.BattleIndex > 0 && Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex) != null;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        base.Execute();

        // The battle is checked again on Execute and breaks off if it has ended meanwhile.
        if (Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex) == null)
        {
            BreakOff();
            return;
        }
        m_Actor.PlayAction(ActionType.Idle);
        // This actor is reported as gathered before polling for the others.
        Singleton<BattleManager>.Instance.ActorRallyDone(m_Actor.Id);
        // Registered for late updates; every exit path below removes the handler.
        Singleton<UpdateManager>.Instance.AddHandler(this);
    }

    /// <summary>
    /// Polled each late update: a vanished battle breaks off, and a finished rally completes.
    /// </summary>
    public void OnLateUpdate(float deltaTime)
    {
        if (Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex) == null)
        {
            BreakOff();
        }
        else if (Singleton<BattleManager>.Instance.IsRallyDone(m_Actor.BattleIndex))
        {
            Complete();
        }
    }

    public override void Stop()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        // Stop and BreakOff reset IdeaStateType, but Complete does not.
        m_Vo.IdeaStateType = IdeaStateType.Reset;
        base.Stop();
    }

    public override void BreakOff()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        m_Vo.IdeaStateType = IdeaStateType.Reset;
        base.BreakOff();
    }

    protected override void Complete()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        base.Complete();
    }

    public override void Recover()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        base.Recover();
    }
}
