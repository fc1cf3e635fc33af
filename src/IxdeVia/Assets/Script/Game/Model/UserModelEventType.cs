/// <summary>
/// User model event kinds grouped into date and speed changes, settings and account state, and log
/// and report updates.
/// </summary>
public enum UserModelEventType
{
    // 时间
    DateHourUpdate,
    DateDayUpdate,
    DateWeekUpdate,
    GameSpeedUpdate,
    // 设置
    MusicEnabledUpdate,
    SoundEnabledUpdate,
    SetSkipGuide,
    UserFileUpdate,
    PayInfoUpdate,
    TaxRateUpdate,
    // 日志与报表
    TaxLogUpdate,
    ReportLogUpdate,
    DayReportLogUpdate,
    WeekReportLogUpdate,
    KillCountLogUpdate,
    VisitCountLogUpdate,
    RiskerConsumeLogUpdate,
    VisitorConsumeLogUpdate,
    ResearchCostLogUpdate,
    ResearchRewardLogUpdate,
}
