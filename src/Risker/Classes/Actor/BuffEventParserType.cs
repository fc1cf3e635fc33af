/// <summary>
/// Buff触发条件解析器类型
/// </summary>
public enum BuffEventParserType
{
    /// <summary>
    /// Null is member 0, so it is the default for an unset value.
    /// </summary>
    Null,
    Energy,
    Health,
    Satiation,
    Recreation,
    Happiness,
    AnyFriendDie,
}
