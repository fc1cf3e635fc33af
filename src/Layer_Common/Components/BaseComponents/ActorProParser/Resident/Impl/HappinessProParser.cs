//======================================================
// 用途:快乐值解析器
//======================================================


/// <summary>
/// 快乐值解析器
/// </summary>
public class HappinessProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passes the actor's Happiness straight through; GetPro returns it unchanged.
        return actor.Happiness;
    }
}
