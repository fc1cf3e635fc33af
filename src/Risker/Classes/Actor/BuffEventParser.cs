/// <summary>
/// 属性阈值类Buff条件：属性低于配置的阈值（Overlay之外，用ProFix里同属性的值作阈值，默认30）时触发
/// </summary>
public abstract class BuffEventParser : IBuffEventParser
{
    protected abstract ActorProType ProType { get; }

    /// <summary>
    /// The threshold defaults to 30, and only a negative ProFix entry for this property replaces it
    /// with its absolute value. For example, ProFix[Energy] = -20 gives a limit of 20, so the buff
    /// triggers while energy is below 20. Positive or missing entries keep 30.
    /// </summary>
    public virtual bool IsTrigger(IActor actor, Actor.BuffConfigLO lo, object args)
    {
        int limit = 30;
        if (lo.ProFix != null && lo.ProFix.ContainsKey(ProType) && lo.ProFix[ProType] < 0)
        {
            limit = -lo.ProFix[ProType];
        }
        return Singleton<ActorProParserManager>.Instance.GetPro(actor, ProType) < limit;
    }
}

/// <summary>
/// Each subclass only chooses which property the shared threshold test reads.
/// </summary>
public class EnergyBuffEventParser : BuffEventParser { protected override ActorProType ProType { get { return ActorProType.Energy; } } }
public class HealthBuffEventParser : BuffEventParser { protected override ActorProType ProType { get { return ActorProType.Health; } } }
public class SatiationBuffEventParser : BuffEventParser { protected override ActorProType ProType { get { return ActorProType.Satiation; } } }
public class RecreationBuffEventParser : BuffEventParser { protected override ActorProType ProType { get { return ActorProType.Recreation; } } }
public class HappinessBuffEventParser : BuffEventParser { protected override ActorProType ProType { get { return ActorProType.Happiness; } } }

/// <summary>
/// 任意同伴死亡时触发
/// </summary>
public class AnyFriendDieBuffEventParser : IBuffEventParser
{
    public bool IsTrigger(IActor actor, Actor.BuffConfigLO lo, object args)
    {
        // Triggers only when the event argument is the AnyFirendDie value and the receiving actor
        // is still alive.
        return args is RiskerModelEvent && (RiskerModelEvent)args == RiskerModelEvent.AnyFirendDie && !actor.IsDead;
    }
}
