//======================================================
// 用途:金币解析器
//======================================================


/// <summary>
/// 金币解析器
/// </summary>
public class GoldProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passes the actor's Gold straight through unchanged.
        return actor.Gold;
    }
}
