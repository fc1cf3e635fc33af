//======================================================
// 用途:攻击范围内中心建筑目标数量解析器
//======================================================

/// <summary>
/// 攻击范围内朝代数量解析器
/// </summary>
public class AttackRangeCenterBuildAmountProParser : BaseAttackRangeAmountProParser
{
    /// <summary>
    /// Counts only CenterBuild units reported by the attack range handler, through the summing loop
    /// of BaseAttackRangeAmountProParser.
    /// </summary>
    protected override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CenterBuild };
}
