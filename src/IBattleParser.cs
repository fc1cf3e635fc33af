/*
 * Contract for a poolable battle that dispatches BattleEventType events. It is set up with a
 * config and a parent transform, tracks actors entering, rallying, exiting and dying, and exposes
 * focus, index, progress, distance and remaining event count.
 */
using UnityEngine;

/// <summary>
/// 战斗解析器接口
/// </summary>
public interface IBattleParser : IEventListener<BattleEventType>, IPoolInstance
{
    void Init(BattleConfigVo config, Transform parent);

    void ActorEntry(long id, float distance = -2);

    void ActorExit(long id, bool isDead);

    void ActorRallyDone(long id);

    bool IsRallyDone();

    void RemoveActor(long id);

    bool HasFighter(long id);

    bool IsFighting(long id);

    BattleEnemyActor GetAnyValidEnemy();

    void SetEnemyDead(long id);

    void BattleCancel();

    void AddLog(string info);

    bool IsFocus { get; set; }

    int Index { get; }

    BattleConfigVo Config { get; }

    float Progress { get; }

    float Distance { get; }

    int RemainEventAmount { get; }
}
