/// <summary>
/// 游戏速度，顺序对应MapType.GameSpeedRate
/// </summary>
public enum GameSpeedType
{
    Normal,
    X2,
    X5,
}
