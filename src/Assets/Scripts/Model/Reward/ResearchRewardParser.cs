/*
 * Reads and changes the player's research balance in the wallet, applying the research buff rate
 * to gains; the actor id is ignored.
 */
using jsonDataLo;
using UnityEngine;

public class ResearchRewardParser: BaseRewardParser
{
    public override RewardTargetType TargetType => RewardTargetType.Player;
    public override int GetResultAmount(float factor = 1)
    {
        return Mathf.CeilToInt(m_Amount * (factor + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.PlayerResearch)) * FixFactor);
    }
    public override bool CheckEnoughCost(long id, float factor = 1)
    {
        return Model<WalletModel, WalletModelEvent>.Instance.Research >= Mathf.FloorToInt(m_Amount * factor);
    }

    public override bool WriteIn(long id, float factor = 1, bool isCrit = false)
    {
        // Gains round up after both multipliers, while the cost below rounds down. So a raw amount
        // of 1 at factor 0.5 costs nothing, and the same 1 at factor 1 with rate 1 gains at least
        // 1.
        int val = Mathf.CeilToInt(m_Amount * (factor + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.PlayerResearch)) * FixFactor);
        Model<WalletModel, WalletModelEvent>.Instance.Research += val;
        return true;
    }
    public override bool CostIn(long id, float factor = 1)
    {
        int val = Mathf.FloorToInt(m_Amount * factor); 
        Model<WalletModel, WalletModelEvent>.Instance.Research -= val;
        return true;
    }
}
