/// <summary>
/// 想法状态
/// </summary>
public enum IdeaStateType
{
    /// <summary>
    /// Null is member 0, the default for an unset value of this type.
    /// </summary>
    Null,
    Reset,
    Idle,
    Stroll,
    Sleep,
    FallDown,
    BattleActor,
    Visitor,
    VisitorBus,
    WildEnemy,
    BattleEnemy,
    BattleBox,
    CaveSpawnEnemy,
}
