/// <summary>
/// 在宠物家休息行为解析器
/// </summary>
public class RestAtHomeBehaviourParser : TimeProgressBehaviourParser
{
    public override bool IsValid()
    {
        ResidentActor actor = GetActor<ResidentActor>();
        // Valid only for an actor that has a home (Home > 0) and is currently inside it.
        if (actor.Home > 0 && actor.EntryBuildId == actor.Home)
        {
            return true;
        }
        return false;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }

        base.Execute();

        // The display object's scale is reset to one before the rest timer starts.
        m_Actor.DisplayObject.transform.localScale = UnityEngine.Vector3.one;

        m_Actor.WorkProgress = 0;
        // Rest length comes from the game mode's RecoverAtHomeTime rather than a constant.
        StartTime(Model<UserModel, UserModelEventType>.Instance.GameModeLo.RecoverAtHomeTime);
    }

    protected override void ProgressHandler(float progress)
    {
        m_Actor.WorkProgress = progress;
    }

    public override void Stop()
    {
        m_Actor.WorkProgress = 0;
        // IsRescued is cleared on every way out, whether the rest finished or not.
        m_Actor.IsRescued = false;
        base.Stop();
    }

    public override void BreakOff()
    {
        m_Actor.WorkProgress = 0;
        m_Actor.IsRescued = false;
        base.BreakOff();
    }

    protected override void Complete()
    {
        m_Actor.WorkProgress = 0;
        m_Actor.IsRescued = false;
        m_Actor.HpParser.Type = HpBarType.UnFlush;
        // Only a finished rest heals the actor to ProVo.HpMax and sets its HP bar type to UnFlush.
        m_Actor.FixHp(m_Actor.ProVo.HpMax);
        base.Complete();
    }
}
