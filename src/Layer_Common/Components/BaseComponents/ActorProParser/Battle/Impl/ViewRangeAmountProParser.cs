//======================================================
// 用途:视野范围内目标数量解析器
//======================================================

/// <summary>
/// 视野范围内目标数量解析器
/// 只管 UnitType.Monster 类型('升级' 中用)
/// </summary>
public class ViewRangeAmountProParser : BaseViewRangeAmountProParser
{
    protected override UnitType[] TargetTypes => m_TargetTypes;

    /// <summary>
    /// Monster only, so buildings and residents in view add nothing here.
    /// </summary>
    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.Monster };
}
