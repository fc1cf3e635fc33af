/// <summary>
/// 建筑页签（BuildConfigLO.PageType 按名字解析）
/// </summary>
public enum BuildPageType
{
    Base,
    Live,
    Produce,
    Shop,
    Defence,
    Other,
}
