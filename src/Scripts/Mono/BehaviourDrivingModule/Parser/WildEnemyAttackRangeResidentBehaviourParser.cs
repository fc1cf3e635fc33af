/// <summary>
/// 野怪攻击攻击范围内的居民
/// </summary>
public class WildEnemyAttackRangeResidentBehaviourParser : BaseAttackBehaviourParser
{
    /// <summary>
    /// Residents here means Risker, Visitor and VisitorBus units; the array is created once per
    /// instance.
    /// </summary>
    public override UnitType[] TargetTypes => m_TargetTypes;

    private UnitType[] m_TargetTypes = new UnitType[] { UnitType.Risker, UnitType.Visitor, UnitType.VisitorBus };
}
