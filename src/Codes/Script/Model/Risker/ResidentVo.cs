/// <summary>
/// 居民数据
/// </summary>
public class ResidentVo : ActorVo
{
    public long Home;
    public SexType Sex;
}
