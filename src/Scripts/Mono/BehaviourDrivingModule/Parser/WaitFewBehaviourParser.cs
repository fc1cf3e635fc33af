/// <summary>
/// 短暂等待解析器
/// </summary>
public class WaitFewBehaviourParser : WaitBehaviourParser
{
    /// <summary>
    /// Each wait lasts a random time between 1 and 2 seconds.
    /// </summary>
    protected override float WaitTime => RandomUtils.GetRandom(1f, 2f);
}
