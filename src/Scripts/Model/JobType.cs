/// <summary>
/// 工作类型
/// </summary>
public enum JobType
{
    Null,
    None,
    Produce,
    Visitor,
    Cave,
}
