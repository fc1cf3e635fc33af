/// <summary>
/// 族人模型事件
/// </summary>
public enum RiskerModelEvent
{
    ImmigrantsUpdate,
    ResidentAmountUpdate,
    AnyResidentUpdateHome,
    AnyFirendDie,
}
