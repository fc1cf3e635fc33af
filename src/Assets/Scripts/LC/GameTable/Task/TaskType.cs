/// <summary>
/// 任务类型（配置表按名字解析）
/// </summary>
public enum TaskType
{
    Main,
    Branch,
}
