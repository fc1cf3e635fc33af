//======================================================
// 用途:攻击范围内居民数量解析器
//======================================================

/// <summary>
/// 攻击范围内居民数量解析器
/// </summary>
public class AttackRangeResidentAmountProParser : BaseAttackRangeAmountProParser
{
    protected override UnitType[] TargetTypes => m_TargetTypes;

    /// <summary>
    /// Risker, Visitor and VisitorBus counts are summed, so 2 riskers and 1 bus in attack range
    /// give 3.
    /// </summary>
    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.Risker, UnitType.Visitor, UnitType.VisitorBus };
}
