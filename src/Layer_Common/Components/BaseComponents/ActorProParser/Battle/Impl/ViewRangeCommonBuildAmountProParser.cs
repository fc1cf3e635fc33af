//======================================================
// 用途:视野范围内功能建筑目标数量解析器
//======================================================

/// <summary>
/// 视野范围内民居数量解析器
/// </summary>
public class ViewRangeCommonBuildAmountProParser : BaseViewRangeAmountProParser
{
    /// <summary>
    /// Counts only CommonBuild units reported by the view range handler, through the summing loop
    /// of BaseViewRangeAmountProParser.
    /// </summary>
    protected override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CommonBuild };
}
