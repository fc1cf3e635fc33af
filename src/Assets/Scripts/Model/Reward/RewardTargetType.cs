/// <summary>
/// 奖励写入对象：玩家或族人
/// </summary>
public enum RewardTargetType
{
    Player,
    Risker,
}
