/// <summary>
/// 血条显示方式
/// </summary>
public enum HpBarType
{
    // 满血时不显示
    UnFlush,
    // 始终隐藏
    AlwaysHide,
}
