//======================================================
// 用途:娱乐值解析器
//======================================================


/// <summary>
/// 娱乐值解析器
/// </summary>
public class RecreationProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passes the actor's Recreation straight through; GetPro returns it unchanged.
        return actor.Recreation;
    }
}
