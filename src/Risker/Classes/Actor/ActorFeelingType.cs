/// <summary>
/// 角色心情气泡类型
/// </summary>
public enum ActorFeelingType
{
    Null,
    Help,
    No,
    Sick,
}
