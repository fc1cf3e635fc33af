/// <summary>
/// 触控模式
/// </summary>
public enum InputType
{
    /// <summary>
    /// Common is the first member, so it is the default value of InputType.
    /// </summary>
    Common,
    BuildPreview,
    RoadPreview,
    WallPreview,
    DismantlePreview,
    BuildMove,
    Repair,
}
