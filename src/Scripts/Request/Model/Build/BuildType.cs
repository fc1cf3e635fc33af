/// <summary>
/// 建筑类型（BuildConfigLO.Type 按名字解析）
/// </summary>
public enum BuildType
{
    Null,       // 普通建筑
    Recruit,    // 中心（招募）
    Home,
    Rally,      // 集结
    Hotel,
    Research,
    Road,
    Wall,
    Fence,
    ArrowTower,
    GunTower,
    CannonTower,
    PowerPole,
    Cave,
    Decorate,
    Dismantle,  // 工具：拆除
    Move,       // 工具：移动
    Repair,     // 工具：修理
}
