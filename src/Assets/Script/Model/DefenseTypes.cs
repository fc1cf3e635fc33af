/// <summary>
/// 防御科技类型（DefenseTechConfigLO.Type 按名字解析）
/// </summary>
public enum DefenseBuildType
{
    Common,     // 普通建筑
    Wall,
    ArrowTower,
    GunTower,
    CannonTower,
}

/// <summary>
/// 防御科技显示的属性
/// </summary>
public enum DefenseBuildProType
{
    Hp,
    Atk,
    Def,
    Maintain,   // 维护费
    Repair,     // 修理费
}

public enum DefenseModelEventType
{
    Upgrade,
}
