/// <summary>
/// Pages of the town info view: info, daily report and weekly report.
/// </summary>
public enum TownInfoPageType
{
    Info,
    DayReport,
    WeekReport,
}
