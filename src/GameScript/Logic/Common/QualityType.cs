/// <summary>
/// 品质，值为QualityUtils的颜色序号
/// </summary>
public enum QualityType
{
    /// <summary>
    /// The declared order is the numeric value, and that value indexes the colour table.
    /// </summary>
    White,
    Green,
    Blue,
    Purple,
    Yellow,
    Red,
}
