//======================================================
// 用途:攻击范围内功能建筑目标数量解析器
//======================================================

/// <summary>
/// 攻击范围内民居数量解析器
/// </summary>
public class AttackRangeCommonBuildAmountProParser : BaseAttackRangeAmountProParser
{
    /// <summary>
    /// Counts only CommonBuild units reported by the attack range handler, through the summing loop
    /// of BaseAttackRangeAmountProParser.
    /// </summary>
    protected override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CommonBuild };
}
