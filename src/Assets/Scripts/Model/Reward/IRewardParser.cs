/*
 * Declares what a reward handler offers: it is set up from a RewardLo, exposes its type, target,
 * code and amounts, and takes a factor multiplier when it describes, checks, writes or spends the
 * reward.
 */
using jsonDataLo;

/// <summary>
/// 奖励解析器
/// </summary>
public interface IRewardParser
{
    void Init(RewardLo lo);
    RewardType Type { get; }
    RewardTargetType TargetType { get; }
    bool IsOverlay { get; }
    int BaseAmount { get; set; }
    int Amount { get; set; }
    int Code { get; }
    string Desc(float factor = 1, bool force = true);
    bool CheckEnoughCost(long id = -1, float factor = 1);
    bool WriteIn(long id, float factor = 1, bool isCrit = false);
    bool CostIn(long id, float factor = 1);
}
