//======================================================
// 用途:接济任务数量判断
//======================================================

using UnityEngine;

public class AidJobAmountProParser : IActorProParser
{
    public AidJobAmountProParser()
    {
    }

    public int GetValue(IActor actor)
    {
        ResidentActor resident = actor as ResidentActor;
        // Returns 1 only for a resident with a home, not in battle, while an aid job exists.
        if (resident.Home > 0 &&
            resident.BattleIndex <= 0 &&
            Model<JobModel, BaseModelEvent>.Instance.HasAidJob())
        {
            return 1;
        }

        return 0;
    }
}
