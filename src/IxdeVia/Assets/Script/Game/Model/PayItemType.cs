/// <summary>
/// 付费项目（作为付费信息的键）
/// </summary>
public enum PayItemType
{
    SkipAd,
    MoreOfflineReward,
}
