/// <summary>
/// Buff更新事件
/// </summary>
public enum BuffUpdateType
{
    Complete,
}
