public enum MapModelEventType
{
    MapPartChange,  // 区块状态变化
}

/// <summary>
/// 地图区块状态
/// </summary>
public enum MapPartType
{
    Unknown,    // 未知（不显示）
    Locked,     // 未解锁（可探索）
    Enabled,    // 已开启
    Unlocked = Enabled, // 已解锁即已开启（BuildProxy、CommonInputHandler 用此名）
}

/// <summary>
/// 瓦块类型，对应 _3Palette/CustomTiles/{类型}Tile
/// </summary>
public enum TileRuleType
{
    Grass,
    Road,
    Water,
}
