/*
 * Health bar for builds. On top of the HpParserRect setup, it listens for the unit's HpRate event
 * when the unit is a BuildProxy and redraws through UpdateHp. The listener is removed before
 * re-initialising and on recovery.
 */
using UnityEngine;

/// <summary>
/// 建筑血条：监听建筑生命变化
/// </summary>
public class BuildHpParser : HpParserRect
{
    public override void Init(IUnit unit, HpBarType type, Transform parent, Vector3 offset, Color color)
    {
        RemoveProxyEvent();
        base.Init(unit, type, parent, offset, color);
        var proxy = unit as BuildProxy;
        if (proxy != null) proxy.AddEventListener(BuildUpdateType.HpRate, HpRateHandler);
    }

    private void HpRateHandler(IEventListener<BuildUpdateType> target, object args)
    {
        UpdateHp();
    }

    private void RemoveProxyEvent()
    {
        var proxy = m_Unit as BuildProxy;
        if (proxy != null) proxy.RemoveEventListener(BuildUpdateType.HpRate, HpRateHandler);
    }

    public override void Recover()
    {
        RemoveProxyEvent();
        base.Recover();
    }
}
