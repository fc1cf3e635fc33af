/// <summary>
/// 等待1秒解析器
/// </summary>
public class WaitOneSecondBehaviourParser : WaitBehaviourParser
{
    protected override float WaitTime => 1f;
}
