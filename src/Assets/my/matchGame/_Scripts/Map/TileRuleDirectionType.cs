/// <summary>
/// 瓦块规则方向（MapType.ValidTileRuleDirection 的键）
/// </summary>
public enum TileRuleDirectionType
{
    Center,
    /// <summary>
    /// The four straight directions come before the four diagonal ones.
    /// </summary>
    Right,
    Down,
    Left,
    Up,
    LeftTop,
    RightTop,
    LeftBottom,
    RightBottom,
}
