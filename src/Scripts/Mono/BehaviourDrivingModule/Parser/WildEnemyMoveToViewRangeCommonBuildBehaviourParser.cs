/// <summary>
/// 野怪移动到视野范围内的普通建筑
/// </summary>
public class WildEnemyMoveToViewRangeCommonBuildBehaviourParser : BaseWildEnemyMoveToViewRangeBehaviourParser
{
    /// <summary>
    /// Moves only toward common buildings; the array is created once per instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.CommonBuild };
}
