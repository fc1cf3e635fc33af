/// <summary>
/// 野怪入侵预警：预警时刻到出生时刻之间，或野怪还在时显示
/// </summary>
public class WildWarningSubPanel : SubPanel
{
    protected override void AddEvent()
    {
        // Both the hourly date event and wild enemy updates re-check visibility.
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.DateHourUpdate, HourUpdateHandler);
        Model<WildEnemyModel, WildEnemyModelEvent>.Instance.AddEventListener(WildEnemyModelEvent.Update, WildEnemyUpdateHandler);
    }

    protected override void RemoveEvent()
    {
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateHourUpdate, HourUpdateHandler);
        Model<WildEnemyModel, WildEnemyModelEvent>.Instance.RemoveEventListener(WildEnemyModelEvent.Update, WildEnemyUpdateHandler);
    }

    private void HourUpdateHandler(IEventListener<UserModelEventType> target, object args)
    {
        Refresh();
    }

    private void WildEnemyUpdateHandler(IEventListener<WildEnemyModelEvent> target, object args)
    {
        Refresh();
    }

    public override void Refresh()
    {
        var wildModel = Model<WildEnemyModel, WildEnemyModelEvent>.Instance;
        int hour = Model<UserModel, UserModelEventType>.Instance.GetHour();
        // Example: with warning hour 18 and spawn hour 20, the panel shows at hours 18 and 19 but
        // not at 20. If the warning hour is not below the spawn hour, this window is empty.
        bool isWarning = hour >= wildModel.GetWarningHour() && hour < wildModel.GetSpawnHour();
        // Outside that window, the panel stays visible while any wild enemy remains.
        m_DisplayObject.SetActive(isWarning || wildModel.GetWildEnemyAmount() > 0);
    }
}
