/// <summary>
/// 族人头顶进度事件
/// </summary>
public enum RiskerProgreesEventType
{
    Complete,
}
