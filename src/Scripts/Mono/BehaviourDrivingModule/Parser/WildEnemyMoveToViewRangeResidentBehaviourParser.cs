/// <summary>
/// 野怪移动到视野范围内的居民
/// </summary>
public class WildEnemyMoveToViewRangeResidentBehaviourParser : BaseWildEnemyMoveToViewRangeBehaviourParser
{
    /// <summary>
    /// Moves toward Risker, Visitor and VisitorBus units; the array is created once per instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.Risker, UnitType.Visitor, UnitType.VisitorBus };
}
