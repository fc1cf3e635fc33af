/*
 * Grants or takes an actor's gold as a reward, with tax taken from grants. WriteIn adds the
 * actor's nature rate and the player's resident gold buff to the factor and rounds up. It then
 * gives the actor the after-tax share and sends the rest to the wallet and the tax log. Costs take
 * the floored amount.
 */
using jsonDataLo;

using UnityEngine;
/// <summary>角色金钱奖励对象解析。</summary>
public class ActorGoldRewardParser : BaseRewardParser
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
        // The preview excludes buffs and tax.
        return Mathf.CeilToInt(m_Amount * factor * FixFactor);
    }

    public override bool CheckEnoughCost(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        return actor != null && actor.Gold >= Mathf.FloorToInt(m_Amount * factor);
    }

    public override bool WriteIn(long id, float factor = 1f, bool isCrit = false)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null)
        {
            int exchangeAmount = Mathf.CeilToInt(m_Amount * (factor + actor.GetNatureFixRewardRate(Type) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentGold)) * FixFactor);
            //赚米税率
            int grossAmount = exchangeAmount;
            // Example: gross 10 at TaxRate 0.25 gives the actor ceil(7.5) = 8 and leaves 2 as tax;
            // the actor gets at least 1.
            exchangeAmount = Mathf.Max(Mathf.CeilToInt(exchangeAmount * (1f - Model<UserModel, UserModelEventType>.Instance.TaxRate)), 1);
            actor.Gold += exchangeAmount;
            RewardPopArgs popArgs = ActorProUtils.GetRewardPopArgs(actor.Id.ToString(), Type, exchangeAmount, null, isCrit);
            if (popArgs != null)
            {
                actor.PopReward(popArgs);
            }


            // Clamped at zero because the minimum of 1 can be larger than the gross amount.
            int taxAmount = Mathf.Max(grossAmount - exchangeAmount, 0);
            Model<WalletModel, WalletModelEvent>.Instance.Gold += taxAmount;
            Model<UserModel, UserModelEventType>.Instance.AddTaxLog(taxAmount);
        }

        return true;
    }

    public override bool CostIn(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null) { actor.Gold -= Mathf.FloorToInt(m_Amount * factor); }

        return true;
    }
}
