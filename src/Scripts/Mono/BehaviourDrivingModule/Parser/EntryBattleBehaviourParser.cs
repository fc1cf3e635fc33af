/*
 * Walks the actor to the entry point of its current battle, then hands it to the battle manager.
 */
using UnityEngine;

public class EntryBattleBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        if (m_Actor.BattleIndex > 0)
        {
            return true;
        }
        return false;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        base.Execute();
        var parser = Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex);

        if (parser == null)
        {
            BreakOff();
            return;
        }

        Vector3 targetPos = Singleton<MapManager>.Instance.GetWorldPosition(parser.Config.EntryIsoPosition);
        Vector3 dir = (targetPos - m_Actor.Position).normalized;
        // Stops 0.2 units short along the approach: going from (0,0,0) toward (1,0,0), the target
        // becomes (0.8,0,0).
        targetPos -= dir * 0.2f;
        AddNextPosition(targetPos);
        StartMove();
    }

    /// <summary>
    /// Stops the move and registers the actor with the battle manager. This override does not call
    /// base.Complete, so it dispatches no Complete event.
    /// </summary>
    protected override void Complete()
    {
        StopMove();
        Singleton<BattleManager>.Instance.ActorEntryBattle(m_Actor.Id);
    }
}
