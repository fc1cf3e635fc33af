/*
 * Contract for a pooled reward pop that plays a value at an offset.
 */
using UnityEngine;

/// <summary>
/// 奖励弹出物
/// </summary>
public interface IRewardPopElm : IEventListener<RewardPopEventType>, IPoolInstance
{
    string Id { get; }
    void Play(string id, Vector3 offset, int value, bool isCrit);
}
