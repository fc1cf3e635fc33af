/// <summary>
/// 奖励类型（配置表按名字解析）
/// </summary>
public enum RewardType
{
    /// <summary>
    /// Null is the first member, so it is the default value of a RewardType field.
    /// </summary>
    Null,
    Gold,
    Gem,
    Research,
    ActorItem,
    ActorHp,
    ActorExp,
    ActorLevel,
    ActorGold,
    ActorEnergy,
    ActorHealth,
    ActorSatiation,
    ActorRecreation,
}
