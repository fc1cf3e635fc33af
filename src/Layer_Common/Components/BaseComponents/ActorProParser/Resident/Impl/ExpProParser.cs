//======================================================
// 用途:经验值解析器
//======================================================


/// <summary>
/// 经验值解析器
/// </summary>
public class ExpProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passes the actor's Exp straight through unchanged.
        return actor.Exp;
    }
}
