/// <summary>
/// 瓦块规则对某方向格子的要求
/// </summary>
public enum TileRuleCareType
{
    CareSame,       // 需要相同
    CareNotSame,    // 需要不同
    HasBuild,       // 需要被建造
    IsBlock,        // 需要边缘
}
