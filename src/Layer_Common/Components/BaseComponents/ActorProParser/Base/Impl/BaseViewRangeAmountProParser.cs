//======================================================
// 用途:视野范围内目标数量解析器基础
//======================================================

public abstract class BaseViewRangeAmountProParser : IActorProParser
{
    /// <summary>
    /// Each subclass supplies the unit types to count; an empty array makes GetValue return 0.
    /// </summary>
    protected abstract UnitType[] TargetTypes { get; }

    public int GetValue(IActor actor)
    {
        int result = 0;
        for (int i = 0; i < TargetTypes.Length; i++)
        {
            // Counts per type are added, e.g. Risker 2 plus Visitor 1 gives 3.
            result += actor.ViewRangeHandler.GetEnemyCount(TargetTypes[i]);
        }
        return result;
    }
}
