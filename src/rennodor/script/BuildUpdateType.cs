/// <summary>
/// 单个建筑的事件
/// </summary>
public enum BuildUpdateType
{
    HpRate,
    CapacityUpdate,
    BindWorkerUpdate,
    ExportUpdate,
    /// <summary>
    /// BuildCoolTimeHandler shows its bar on this event and hides it on CoolTimeComplete.
    /// </summary>
    CoolTimeStart,
    CoolTimeComplete,
    HotelConnectionUpdate,
}
