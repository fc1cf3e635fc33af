using System;
using DG.Tweening;

/// <summary>
/// Per-save user state, cached under the UserModel name.
/// </summary>
public class UserModelVo : BaseVo
{
    /// <summary>
    /// 玩家名称（镇长的名字）
    /// </summary>
    public string Name;

    /// <summary>
    /// 服务器时间，用于文件缓存时间
    /// </summary>
    public float Timestamp;

    /// <summary>
    /// 已经经过了多少天
    /// </summary>
    public int PassDay;

    /// <summary>
    /// 最后一天记录日志.
    /// </summary>
    public UserCountReportVo DayReport;

    /// <summary>
    /// 上一周记录日志.
    /// </summary>
    public UserCountReportVo WeekReport;

    /// <summary>
    /// 跳过新手引导.
    /// </summary>
    public bool IsSkipGuide;

    /// <summary>
    /// 游戏速度类型.
    /// </summary>
    public GameSpeedType SpeedType;

    /// <summary>
    /// 玩家的赋税等级系数.
    /// </summary>
    public float TaxRate;

   /// <summary>
   /// 用户登录总次数
   /// </summary>
    [Obsolete]
    public int AccountCount;

    /// <summary>
    /// 账号ID
    /// </summary>
    /// <remarks>注意，账号的ID长度不能超过 1024 字节</remarks>
    public string AccountID;

    /// <summary>
    /// 玩家退出游戏的时间
    /// </summary>
    public long LogoutTime;

    /// <summary>
    /// 最后一次游戏的版本号
    /// </summary>
    public string LastVersion;

    /// <summary>
    /// Only VersionUpper_2_0_17 reads this; nothing in UserModel writes to it.
    /// </summary>
    [Obsolete("Obsolete After 2.0.17")]
    public UserHistoryVo HistoryVo = new UserHistoryVo();

    /// <summary>
    /// 当天的统计数据
    /// </summary>
    public UserCountReportVo TempDayReport = new UserCountReportVo();

    /// <summary>
    /// 本周的统计数据
    /// </summary>
    public UserCountReportVo TempWeekReport = new UserCountReportVo();

    /// <summary>
    /// 游戏模式类型.
    /// </summary>
    public GameModeType GameModeType = GameModeType.Normal;

    /// <summary>
    /// Lifetime totals of this save. UpdateRecordPassDay refreshes them and passes them to
    /// SaveUserRecord on each day change and save.
    /// </summary>
    public UserRecordVo RecordVo = new UserRecordVo();
}
