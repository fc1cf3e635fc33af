/// <summary>
/// 动作类型
/// </summary>
public enum ActionType
{
    /// <summary>
    /// Reset comes first, so it is value 0 and the default of any unset ActionType field.
    /// </summary>
    Reset,
    Idle,
    Walk,
    Attack,
    UpIdle,
    DownIdle,
    UpWalk,
    DownWalk,
    AidWalk,
    CarryWalk,
    Throw,
    ThrowBottle,
    ToFallDown,
    MeleeIdle,
    MeleeAttack,
    GunIdle,
    GunAttack,
    BombIdle,
    BombAttack,
}
