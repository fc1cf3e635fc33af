/// <summary>
/// 奖励弹出物事件
/// </summary>
public enum RewardPopEventType
{
    Complete,
}
