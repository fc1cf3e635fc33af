/// <summary>
/// 想法更新事件
/// </summary>
public enum IdeaUpdateEventType
{
    /// <summary>
    /// Member order fixes the values; Update is 0, the default.
    /// </summary>
    Update,
    Cancel,
    Complete,
}
