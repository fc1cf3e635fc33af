/// <summary>
/// 野怪攻击攻击范围内的防御建筑
/// </summary>
public class WildEnemyAttackRangeDefenseBuildBehaviourParser : BaseAttackBehaviourParser
{
    /// <summary>
    /// Targets only defense buildings; the array is created once per instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.DefenseBuild };
}
