/// <summary>
/// 野怪攻击攻击范围内的普通建筑
/// </summary>
public class WildEnemyAttackRangeCommonBuildBehaviourParser : BaseAttackBehaviourParser
{
    /// <summary>
    /// Targets only common buildings; the array is created once per instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CommonBuild };
}
