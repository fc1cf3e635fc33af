/*
 * Reads and changes the player's gem balance in the wallet for a gem reward or cost; the actor id
 * is ignored.
 */
using jsonDataLo;
using UnityEngine;

public class GemRewardParser : BaseRewardParser
{
    public override RewardTargetType TargetType => RewardTargetType.Player;
    public override int GetResultAmount(float factor = 1)
    {
        // A gain is the raw amount times (factor plus the gem buff rate), times the game-mode
        // rate, rounded up: 10 with factor 1, buff 0.25 and rate 2 gives 25.
        return Mathf.CeilToInt(m_Amount * (factor + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.PlayerGem)) * FixFactor);
    }
    public override bool CheckEnoughCost(long id, float factor = 1)
    {
        return Model<WalletModel, WalletModelEvent>.Instance.Gem >= Mathf.FloorToInt(m_Amount * factor);
    }
    public override bool WriteIn(long id, float factor = 1, bool isCrit = false)
    {
        Model<WalletModel, WalletModelEvent>.Instance.Gem += Mathf.CeilToInt((m_Amount * (factor + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.PlayerGem))) * FixFactor);
        return true;
    }
    public override bool CostIn(long id, float factor = 1)
    {
        Model<WalletModel, WalletModelEvent>.Instance.Gem -= Mathf.FloorToInt(m_Amount * factor); 
        return true;
    }
}
