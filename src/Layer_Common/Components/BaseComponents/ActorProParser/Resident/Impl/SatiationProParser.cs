//======================================================
// 用途:饱和值解析器
//======================================================


/// <summary>
/// 饱和值解析器
/// </summary>
public class SatiationProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passes the actor's Satiation straight through; GetPro returns it unchanged.
        return actor.Satiation;
    }
}
