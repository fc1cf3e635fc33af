/// <summary>
/// 居民列表标题属性
/// </summary>
public enum TitlePropertyType
{
    /// <summary>
    /// Null is the first member, so it is the default value here.
    /// </summary>
    Null,
    Id,
    Level,
    Energy,
    Health,
    Satiation,
    Recreation,
    Happiness,
}
