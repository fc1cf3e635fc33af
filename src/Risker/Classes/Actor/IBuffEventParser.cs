/// <summary>
/// Buff触发条件解析器
/// </summary>
public interface IBuffEventParser
{
    // 返回角色当前是否满足该Buff的条件
    bool IsTrigger(IActor actor, Actor.BuffConfigLO lo, object args);
}
