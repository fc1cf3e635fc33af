/*
 * Makes a carrying ResidentActor throw another resident, m_Vo.ToActorId, into that resident's
 * home. Execute turns toward the home building and plays the Throw action with ThrowHandler as its
 * callback. ThrowHandler ends the carry, launches the target on a parabola toward its home and
 * completes. A missing target id or unit breaks the behaviour off in both steps.
 */
using UnityEngine;

/// <summary>
/// 抛人到建筑里的行为解析器
/// </summary>
public class ThrowActorToBuildBehaviourParser : BaseActorBehaviourParser
{
    public override bool IsValid()
    {
        if (m_Vo.ToBuildId > 0 && Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_Vo.ToBuildId))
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

        if (m_Vo.ToActorId > 0)
        {
            ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(m_Vo.ToActorId);
            if (actor != null)
            {

                BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.Home);
                if (build != null)
                {
                    UpdateDirection(build.Position);
                }
                // Execute returns here without completing; ThrowHandler, passed to PlayAction,
                // finishes the behaviour.
                m_Actor.PlayAction(ActionType.Throw, ThrowHandler);
                return;
            }

            BreakOff();
            return;
        }

        BreakOff();
    }

    private void ThrowHandler(params object[] args)
    {
        ResidentActor residentActor = m_Actor as ResidentActor;
        if (residentActor != null)
        {
            // ThrowHandler passes false to StopCarryActor, whereas Stop and BreakOff pass true.
            residentActor.StopCarryActor(false);
        }
        
        if (m_Vo.ToActorId > 0)
        {
            // The target is looked up again because it may have left the map after Execute.
            ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(m_Vo.ToActorId);
            if (actor != null)
            {
                actor.ParabolaToBuild(actor.Home);
                Complete();
                return;
            }

            BreakOff();
            return;
        }

        BreakOff();
    }

    public override void Stop()
    {
        ResidentActor residentActor = m_Actor as ResidentActor;
        if (residentActor != null)
        {
            residentActor.StopCarryActor(true);
        }
        
        base.Stop();
    }

    public override void BreakOff()
    {
        ResidentActor residentActor = m_Actor as ResidentActor;
        if (residentActor != null)
        {
            residentActor.StopCarryActor(true);
        }
        
        base.BreakOff();
    }

    protected override void Complete()
    {
        base.Complete();
    }
}
