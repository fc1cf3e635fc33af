/*
 * Contract for a poolable actor visual. It exposes action state, direction, scale, visibility,
 * layer and speed, and offers skin updates, action playback with an optional trigger callback, and
 * carrying another actor by id.
 */
using System;
using UnityEngine;

/// <summary>
/// 角色外观接口
/// </summary>
public interface IActorSkin : IPoolInstance
{
    ActionType Action { get; }
    ActionStateType ActionState { get; set; }
    DirectionType Direction { get; set; }
    float Scale { get; set; }
    bool Visible { get; set; }
    int Layer { get; set; }
    float SpeedRate { get; set; }
    GameObject ShootPointGo { get; }
    GameObject BulletGo { get; }
    void UpdateSkin(SkinVo vo = null);
    void PlayAction(ActionType action);
    void PlayAction(ActionType action, Action<object[]> triggerHandler, params object[] args);
    void ClearActionHandler();
    void CarryActor(long id);
    void StopCarryActor(bool isResetTarget = true);
    bool IsCarryingActor();
}
