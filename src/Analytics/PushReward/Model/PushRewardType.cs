/// <summary>
/// 激励推送触发类型：一次性/可多次
/// </summary>
public enum PushRewardType
{
    Once,
    Multi,
}
