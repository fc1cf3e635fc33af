/// <summary>
/// 界面层级，值即该层的起始排序（层间隔大于UIManager.LAYER_SORT_DISTANCE）
/// </summary>
public enum LayerType
{
    /// <summary>
    /// Layers start 1000 apart; e.g. a PopPanel starts at 3000, above StatePanel's 2000.
    /// </summary>
    FullScreen = 0,
    Menu = 1000,        // 常驻菜单栏
    StatePanel = 2000,
    PopPanel = 3000,
    Guide = 4000,
    Tooltip = 5000,
    Loading = 6000,
}
