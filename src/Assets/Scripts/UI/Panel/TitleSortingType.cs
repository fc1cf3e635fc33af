/// <summary>
/// 居民列表排序方式
/// </summary>
public enum TitleSortingType
{
    Normal,
    Upper,
    Lower,
}
