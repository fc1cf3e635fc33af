/// <summary>
/// Exposes a single-slot target-type array, initially holding UnitType's default value.
/// </summary>
public class AttackBehaviourParser : BaseAttackBehaviourParser
{
    private UnitType[] m_TargetTypes = new UnitType[1];
    public override UnitType[] TargetTypes { get => m_TargetTypes; }
}
