/// <summary>
/// 游戏层
/// </summary>
public class GameLayer
{
    /// <summary>
    /// Default
    /// </summary>
    public const int Default = 0;
    /// <summary>
    /// TransparentFX
    /// </summary>
    public const int TransparentFX = 1;
    /// <summary>
    /// Ignore Raycast
    /// </summary>
    public const int IgnoreRaycast = 2;
    /// <summary>
    /// Water
    /// </summary>
    public const int Water = 4;
    /// <summary>
    /// UI
    /// </summary>
    public const int UI = 5;
    /// <summary>
    /// Screen
    /// </summary>
    public const int Screen = 6;
    /// <summary>
    /// ScreenUI
    /// </summary>
    public const int ScreenUI = 7;
    /// <summary>
    /// HUD
    /// </summary>
    public const int HUD = 8;
    /// <summary>
    /// GameMap
    /// </summary>
    public const int GameMap = 10;
    /// <summary>
    /// AStarMap
    /// </summary>
    public const int AStarMap = 10;
    /// <summary>
    /// 战场层
    /// </summary>
    public const int BattleStage = 10;
    /// <summary>
    /// Hide
    /// </summary>
    public const int Hide = 13;
    /// <summary>
    /// 室外
    /// </summary>
    public const int OutDoor = 11;
    /// <summary>
    /// 室内
    /// </summary>
    public const int InDoor = 12;
    /// <summary>
    /// 排序-UI
    /// </summary>
    public const string SortUI = "UI";
    /// <summary>
    /// 排序-游戏地图
    /// </summary>
    public const string SortGameMap = "GameMap";
}
