/// <summary>
/// 野怪移动到视野范围内的中心建筑
/// </summary>
public class WildEnemyMoveToViewRangeCenterBuildBehaviourParser : BaseWildEnemyMoveToViewRangeBehaviourParser
{
    /// <summary>
    /// Moves only toward center buildings; the array is created once per instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CenterBuild };
}
