//======================================================
// 用途:攻击范围内防御建筑目标数量解析器
//======================================================

/// <summary>
/// 攻击范围内防御建筑目标数量解析器
/// </summary>
public class AttackRangeDefenseBuildAmountProParser : BaseAttackRangeAmountProParser
{
    /// <summary>
    /// Counts only DefenseBuild units reported by the attack range handler, through the summing
    /// loop of BaseAttackRangeAmountProParser.
    /// </summary>
    protected override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.DefenseBuild };
}
