/// <summary>
/// 行为事件
/// </summary>
public enum BehaviourEventType
{
    Complete,
    Break,
}
