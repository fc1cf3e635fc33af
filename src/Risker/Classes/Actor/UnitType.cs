/// <summary>
/// 单位类型
/// </summary>
public enum UnitType
{
    /// <summary>
    /// All comes first, so it is value 0 and the default of any unset UnitType field.
    /// </summary>
    All,
    Actor,
    Risker,
    Visitor,
    VisitorBus,
    Monster,
    Enemy,
    WildEnemy,
    BattleEnemy,
    CaveSpawnEnemy,
    AutoEnemy,
    VipEnemy,
    BossEnemy,
    BattleBox,
    Box,
    Build,
    BuildTown,
    CenterBuild,
    CommonBuild,
    DefenseBuild,
    Furniture,
}
