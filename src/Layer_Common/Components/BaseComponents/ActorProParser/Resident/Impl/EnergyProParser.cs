//======================================================
// 用途:体力值解析器
//======================================================


/// <summary>
/// 体力值解析器
/// </summary>
public class EnergyProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passes the actor's Energy straight through; GetPro returns it unchanged.
        return actor.Energy;
    }
}
