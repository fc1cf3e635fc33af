//======================================================
// 用途:视野范围内居民数量解析器
//======================================================

/// <summary>
/// 视野范围内居民数量解析器
/// </summary>
public class ViewRangeResidentAmountProParser : BaseViewRangeAmountProParser
{
    protected override UnitType[] TargetTypes => m_TargetTypes;

    /// <summary>
    /// Risker, Visitor and VisitorBus counts are summed, so 2 riskers and 1 bus in view give 3.
    /// </summary>
    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.Risker, UnitType.Visitor, UnitType.VisitorBus };
}
