/// <summary>
/// Buff触发时机
/// </summary>
public enum BuffEventType
{
    /// <summary>
    /// Null is first, so it is value 0 and the default.
    /// </summary>
    Null,
    // 属性变化时检查
    ProUpdate,
    // 任意同伴死亡时
    AnyFriendDie,
}
