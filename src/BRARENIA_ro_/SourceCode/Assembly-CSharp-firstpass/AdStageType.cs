/// <summary>
/// 播放激励视频的场景（配置表按名字解析）
/// </summary>
public enum AdStageType
{
    /// <summary>
    /// Null is the first value, so it is the enum's default.
    /// </summary>
    Null,
    ExploreReward,
    CaveReward,
    RefreshResident,
    DailySupplyReward,
    ReLoginReward,
}
