/// <summary>
/// 城镇方向（地图边界）
/// </summary>
public enum TownDirType
{
    East,
    South,
    West,
    North,
}
