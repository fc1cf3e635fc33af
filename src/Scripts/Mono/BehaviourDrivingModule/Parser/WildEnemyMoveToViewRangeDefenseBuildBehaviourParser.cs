/// <summary>
/// 野怪移动到视野范围内的防御建筑
/// </summary>
public class WildEnemyMoveToViewRangeDefenseBuildBehaviourParser : BaseWildEnemyMoveToViewRangeBehaviourParser
{
    /// <summary>
    /// Moves only toward defense buildings; the array is created once per instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.DefenseBuild };
}
