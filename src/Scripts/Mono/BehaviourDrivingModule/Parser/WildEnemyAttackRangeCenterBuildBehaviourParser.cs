/// <summary>
/// 野怪攻击攻击范围内的中心建筑
/// </summary>
public class WildEnemyAttackRangeCenterBuildBehaviourParser : BaseAttackBehaviourParser
{
    /// <summary>
    /// Targets only center buildings; the array is created once per instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CenterBuild };
}
