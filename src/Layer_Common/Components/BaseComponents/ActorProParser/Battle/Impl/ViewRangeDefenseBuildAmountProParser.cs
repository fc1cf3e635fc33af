//======================================================
// 用途:视野范围内防御建筑目标数量解析器
//======================================================

/// <summary>
/// 视野范围内防御建筑目标数量解析器
/// </summary>
public class ViewRangeDefenseBuildAmountProParser : BaseViewRangeAmountProParser
{
    /// <summary>
    /// Counts only DefenseBuild units reported by the view range handler, through the summing loop
    /// of BaseViewRangeAmountProParser.
    /// </summary>
    protected override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.DefenseBuild };
}
