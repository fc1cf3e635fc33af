/// <summary>
/// 统计事件
/// </summary>
public enum AnalyzeEventType
{
    EntyGame,
}
