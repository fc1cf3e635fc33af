/*
 * Picks up the resident named by ToActorId and completes at once, but only when both stand on the
 * same map tile and the job model still marks that resident as needing aid. In every other case it
 * breaks off in the same call.
 */
using System;
using UnityEngine;

///<summary>
/// 抱送对象行为解析器
/// </summary>
public class CarryActorBehaviourParser : BaseActorBehaviourParser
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
        // An id of zero or less, a missing resident, a different tile or no remaining need all
        // fall through to BreakOff.
        if (m_Vo.ToActorId > 0)
        {
            var carryActor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(m_Vo.ToActorId);
            if (carryActor != null)
            {
                //当当前需要救助的角色与自身地块位置一致时，救助
                if (m_Actor.IsoPosition.Equals(carryActor.IsoPosition) && Model<JobModel, BaseModelEvent>.Instance.IsNeedAid(carryActor.Id))
                {
                    (m_Actor as ResidentActor).CarryActor(carryActor.Id);
                    Complete();
                    return;
                }
            }
        }
        BreakOff();
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void BreakOff()
    {
        base.BreakOff();
    }

    protected override void Complete()
    {
        base.Complete();
    }
}
