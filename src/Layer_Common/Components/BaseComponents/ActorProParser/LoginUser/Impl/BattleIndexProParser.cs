//======================================================
// 用途:战斗索引解析器
//======================================================

/// <summary>
/// 战斗索引解析类
/// </summary>
public class BattleIndexProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Raw battle index; other parsers here treat zero or below as not in a battle.
        return actor.BattleIndex;
    }
}
