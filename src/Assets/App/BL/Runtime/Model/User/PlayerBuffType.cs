/// <summary>
/// 玩家buff影响的属性（配置表按名字解析）
/// </summary>
public enum PlayerBuffType
{
    /// <summary>
    /// Table rows name these members, so renaming one leaves rows that use the old name unparsed.
    /// </summary>
    PlayerGold,
    PlayerGem,
    PlayerResearch,
    ResidentAtk,
    ResidentDef,
    ResidentExp,
    ResidentGold,
    ResidentMoveSpeed,
    ResidentWorkSpeed,
    ResidentShoppingSpeed,
    VisitorAmount,
    VisitorMoveSpeed,
    VisitorShoppingSpeed,
}
