/*
 * Actor health bar that redraws whenever the actor raises its HpRate property event. Init and
 * Recover both detach the handler from the previously bound unit before rebinding or pooling, so a
 * reused bar never listens to two actors at once.
 */
using UnityEngine;

/// <summary>
/// 角色血条：监听生命变化
/// </summary>
public class ActorHpParser : HpParserRect
{
    public override void Init(IUnit unit, HpBarType type, Transform parent, Vector3 offset, Color color)
    {
        if (m_Unit is IActor) ((IActor)m_Unit).RemoveEventListener(ActorProType.HpRate, HpRateHandler);
        base.Init(unit, type, parent, offset, color);
        if (unit is IActor) ((IActor)unit).AddEventListener(ActorProType.HpRate, HpRateHandler);
    }

    private void HpRateHandler(IEventListener<ActorProType> target, object args)
    {
        UpdateHp();
    }

    public override void Recover()
    {
        if (m_Unit is IActor) ((IActor)m_Unit).RemoveEventListener(ActorProType.HpRate, HpRateHandler);
        base.Recover();
    }
}
