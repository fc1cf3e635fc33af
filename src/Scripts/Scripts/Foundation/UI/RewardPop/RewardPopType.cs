/// <summary>
/// 奖励弹出物类型
/// </summary>
public enum RewardPopType
{
    Null,
    Gold,
    ActorGold,
    Research,
    Level,
    Cargo,
    /// <summary>
    /// The Break and Equip groups list the same nine kinds in the same order, so each Equip value
    /// is its Break value plus nine.
    /// </summary>
    BreakMelee,
    BreakGun,
    BreakBomb,
    BreakHat,
    BreakCoat,
    BreakGlove,
    BreakShoe,
    BreakNecklace,
    BreakRing,
    EquipMelee,
    EquipGun,
    EquipBomb,
    EquipHat,
    EquipCoat,
    EquipGlove,
    EquipShoe,
    EquipNecklace,
    EquipRing,
}
