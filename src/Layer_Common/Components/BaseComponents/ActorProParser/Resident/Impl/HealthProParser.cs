//======================================================
// 用途:生命值解析器
//======================================================


/// <summary>
/// 生命值解析器
/// </summary>
public class HealthProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passes the actor's Health straight through; GetPro returns it unchanged.
        return actor.Health;
    }
}
