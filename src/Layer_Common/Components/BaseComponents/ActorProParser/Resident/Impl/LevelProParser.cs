//======================================================
// 用途:等级解析器
//======================================================


/// <summary>
/// 等级解析器
/// </summary>
public class LevelProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Passed through unchanged; no clamping or scaling happens here.
        return actor.Level;
    }
}
