/// <summary>
/// 增益类型：普通/增益/减益
/// </summary>
public enum GainType
{
    Normal,
    Good,
    Bad,
}
