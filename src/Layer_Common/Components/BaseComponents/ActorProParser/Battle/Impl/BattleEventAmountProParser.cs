//======================================================
// 用途:剩余战斗事件数量解析器
//======================================================

/// <summary>
/// 剩余战斗事件数量解析器
/// </summary>
public class BattleEventAmountProParser : IActorProParser
{
    public BattleEventAmountProParser()
    {
    }

    public int GetValue(IActor actor)
    {
        // Actors with BattleIndex zero or below are outside any battle and report 0 without
        // querying BattleManager.
        if (actor.BattleIndex > 0)
        {
            IBattleParser parser = Singleton<BattleManager>.Instance.GetParser(actor.BattleIndex);
            // A positive index whose battle parser is no longer found also yields 0.
            if (parser != null)
            {
                return parser.RemainEventAmount;
            }
        }
        return 0;
    }
}
