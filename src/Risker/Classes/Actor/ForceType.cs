/// <summary>
/// 势力类型
/// </summary>
public enum ForceType
{
    All,
    Friend,
    Enemy,
}
