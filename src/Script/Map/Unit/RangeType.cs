/// <summary>
/// 范围类型
/// </summary>
public enum RangeType
{
    View,   // 视野
    Attack, // 攻击
}

public enum RangeEventType
{
    Update, // 范围内目标变化，参数 UnitType
}
