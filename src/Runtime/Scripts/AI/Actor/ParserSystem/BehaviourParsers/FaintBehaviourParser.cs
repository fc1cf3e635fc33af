/// <summary>
/// Makes a risker faint. It plays the fall-down action, shows a sick thought pop and waits
/// WaitTime, six seconds, through the timed base class, with no progress handling. Stopping,
/// breaking off and completing each return the actor to the idle action first.
/// </summary>
public class FaintBehaviourParser : TimeProgressBehaviourParser {
    private const float WaitTime = 6.0f;

    public override bool IsValid() {
        return true;
    }

    public override void Execute() {
        if (m_IsExecuting) {
            return;
        }
        base.Execute();
        var risker = GetActor<RiskerActor>();
        risker.PlayAction(ActionType.ToFallDown);
        risker.ThinkPop(ActorFeelingType.Sick, 4.8f, WaitTime);
        StartTime(WaitTime);
    }

    protected override void ProgressHandler(float progress) {
    }

    public override void Stop() {
        m_Actor.PlayAction(ActionType.Idle);
        base.Stop();
    }

    public override void BreakOff() {
        m_Actor.PlayAction(ActionType.Idle);
        base.BreakOff();
    }

    protected override void Complete() {
        m_Actor.PlayAction(ActionType.Idle);
        base.Complete();
    }

}
