/*
 * Grants or takes an actor's energy as a reward. WriteIn adds the actor's nature rate for this
 * reward type to the factor and rounds up. CheckEnoughCost and CostIn use the floored amount
 * without FixFactor, so a passing check means CostIn does not take energy below zero.
 */
using UnityEngine;

/// <summary>角色精力奖励对象解析。</summary>
public class ActorEnergyRewardParser : BaseRewardParser
{
    public override RewardTargetType TargetType
    {
        get
        {
            return RewardTargetType.Risker;
        }
    }

    public override int GetResultAmount(float factor = 1f)
    {
        return Mathf.CeilToInt(m_Amount * factor * FixFactor);
    }

    public override bool CheckEnoughCost(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        // Example: amount 5 at factor 1.5 needs at least floor(7.5) = 7 energy; a missing actor
        // fails the check.
        return actor != null && actor.Energy >= Mathf.FloorToInt(m_Amount * factor);
    }

    public override bool WriteIn(long id, float factor = 1f, bool isCrit = false)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null)
        {
            int exchangeAmount = Mathf.CeilToInt(m_Amount * (factor + actor.GetNatureFixRewardRate(Type)) * FixFactor);
            actor.Energy += exchangeAmount;
            RewardPopArgs popArgs = ActorProUtils.GetRewardPopArgs(actor.Id.ToString(), Type, exchangeAmount, null, isCrit);
            if (popArgs != null)
            {
                actor.PopReward(popArgs);
            }
        }

        // Returns true even when the actor is not found.
        return true;
    }

    public override bool CostIn(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null) { actor.Energy -= Mathf.FloorToInt(m_Amount * factor); }

        return true;
    }
}
