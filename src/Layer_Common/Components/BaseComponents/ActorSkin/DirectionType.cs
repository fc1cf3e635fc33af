/// <summary>
/// 朝向
/// </summary>
public enum DirectionType
{
    /// <summary>
    /// RightDown through LeftUp come first, taking the values 0 to 3.
    /// </summary>
    RightDown,
    RightUp,
    LeftDown,
    LeftUp,
    Left,
    Right,
    LeftTop,
    RightTop,
}
