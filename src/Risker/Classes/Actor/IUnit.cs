/*
 * Common contract for units placed on the map. It covers identity, transform and isometric
 * position, visibility and layer, force and unit type, combat stats, view and attack ranges,
 * battle relations, and actions such as attacking, adjusting HP and dying. It extends
 * IPoolInstance, so units are meant to be pooled and recovered.
 */
using System;
using UnityEngine;

/// <summary>
/// 地图单位接口（角色与建筑）
/// </summary>
public interface IUnit : IPoolInstance
{
    long Id { get; }
    string Name { get; }
    string KeyCode { get; }
    GameObject DisplayObject { get; }
    Vector3 Position { get; set; }
    Vector3 Rotation { get; set; }
    Vector2Int IsoPosition { get; }
    DirectionType Direction { get; set; }
    float Scale { get; set; }
    bool Visible { get; set; }
    int Layer { get; set; }
    bool IsDead { get; }
    bool IsRescued { get; set; }
    bool isCareUnitRemove { get; }
    bool ColliderHandlerEnabled { get; set; }
    ForceType ForceType { get; }
    UnitType UnitType { get; }
    int BattleIndex { get; set; }
    float PathDistance { get; set; }
    float AttackCooldown { get; set; }
    UnitProVo ProVo { get; }
    HpParserRect HpParser { get; }
    RangeHandler ViewRangeHandler { get; }
    RangeHandler AttackRangeHandler { get; }
    RangeHandler GetRangeHandler(RangeType type);
    void PlayAction(ActionType action);
    void PlayAction(ActionType action, Action<object[]> triggerHandler, params object[] args);
    void PlayDeadThenRecover();
    void DoAttack(IUnit target);
    void FixHp(int value);
    void AddBattleRelation(long id);
    void RemoveBattleRelation(long id);
    void RemoveRangeTarget(IUnit unit);
    void SavePosition();
    void PopReward(RewardPopArgs popArgs);
    void UpdateAi();
}
