/// <summary>
/// 加载进度（0~1）
/// </summary>
public interface IProgressHandler
{
    /// <summary>
    /// Per the summary, kept within 0 to 1.
    /// </summary>
    float Progress { get; }
}
