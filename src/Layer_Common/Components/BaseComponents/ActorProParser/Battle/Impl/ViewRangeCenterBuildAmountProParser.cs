//======================================================
// 用途:视野范围内中心建筑目标数量解析器
//======================================================

/// <summary>
/// 视野范围内朝代数量解析器
/// </summary>
public class ViewRangeCenterBuildAmountProParser : BaseViewRangeAmountProParser
{
    /// <summary>
    /// Counts only CenterBuild units reported by the view range handler, through the summing loop
    /// of BaseViewRangeAmountProParser.
    /// </summary>
    protected override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CenterBuild };
}
