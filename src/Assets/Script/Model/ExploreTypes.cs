/// <summary>
/// Exploration events; Start and Complete are its two members.
/// </summary>
public enum ExploreModelEventType
{
    Start,
    Complete,
}

/// <summary>
/// 探索途中的事件点
/// </summary>
public enum ExplorePointEventType
{
    Enemy,
    Box,
    Boss,
}
