/*
 * Keeps the player's save data (UserModelVo) and derives in-game time from it. TimerHeap seconds
 * are cut into days and hours using the configured User_DayTime length. InitModelCacheData or
 * CreateUser registers the model with UpdateManager, after which OnLateUpdate fires hour, day and
 * week events, closes the daily and weekly gold and research reports, refreshes the lifetime
 * record and auto-saves. The Add*Log methods feed the running day and week reports and the record.
 * The model also steps the tax rate through a configured list, tracks purchases in the shared
 * SettingVo, and computes offline rewards from the time since LogoutTime.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 玩家数据容器
/// </summary>
public class UserModel : Model<UserModel, UserModelEventType>, ILateUpdate, IMonoHandler
{
    /// <summary>
    /// Loaded from the cache in InitModelCacheData or built in CreateUser; most members dereference
    /// it directly, so they must run after one of those.
    /// </summary>
    private UserModelVo m_ModelVo;
    /// <summary>
    /// Allowed tax rates, read as a JSON float list from User_TaxRanges. The validity check treats
    /// the first and last entries as the bounds, and tax changes move one index at a time.
    /// </summary>
    private List<float> m_TaxRanges;

    /// <summary>
    /// 日期记录
    /// </summary>
    private int m_LastDay;
    /// <summary>
    /// Together with m_LastDay, this holds the last day, week and hour index seen; OnLateUpdate
    /// fires an event only when a freshly computed index differs.
    /// </summary>
    private int m_LastWeek;
    private int m_LasHour;

    #region 参数配置逻辑
    //游戏内部时间的单位（单位为真实世界的秒数）
    private int m_DayTimeSetting;
    /// <summary>
    /// Real seconds per in-game hour, equal to m_DayTimeSetting / 24; for example, a 240-second day
    /// gives 10-second hours.
    /// </summary>
    private float m_HourTimeSetting;
    /// <summary>
    /// 默认回合刷新的间隔时间
    /// </summary>
    private int m_InitPassTime;
    /// <summary>
    /// Offline reward settings, all parsed from game settings: the minimum offline seconds before a
    /// reward, the base and paid reward multipliers, and the offline time cap for players who
    /// bought MoreOfflineReward.
    /// </summary>
    private float m_ReLoginRewardMinTime;
    private float m_ReLoginBaseRewardRate;
    private float m_ReLoginPayRewardRate;
    private float m_ReLoginRewardMaxTimePay;
    private bool m_IsInit;
    private Common.GameModeConfigLO m_GameModeLo;
    #endregion

    /// <summary>
    /// Offline reward built by CheckReLoginRewards and held until WritReLoginRewards grants it;
    /// while it is set, SaveCacheData keeps the old LogoutTime.
    /// </summary>
    private RewardList m_ReLoginRewards;
    private const int YearOfDay = 365;
    private const int MonthOfDay = 30;
    private const int WeekOfDay = 7;
    private const int HourOfDay = 24;

    public override string ModelName
    {
        get { return "UserModel"; }
    }

    public override void InitModelCacheData()
    {
        if (m_ModelVo == null)
        {
            m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<UserModelVo>(this.ModelName);
        }

        // A save without an account ID gets one built from the device ID and the current tick
        // count.
        if (string.IsNullOrEmpty(m_ModelVo.AccountID))
        {
            m_ModelVo.AccountID = string.Concat(TalkingDataGA.GetDeviceId(), "_", UnbiasedTime.Instance.Now().Ticks);
        }
        m_GameModeLo = GetGameModeLo(m_ModelVo.GameModeType);

        //从加载的配置数据初始化时间参数
        Common.GameSettingLO dayTime = Common.GameSettingLO.Get("User_DayTime");
        // Must be a positive whole number of real seconds, since every day and hour index divides
        // by it.
        m_DayTimeSetting = int.Parse(dayTime.Content);

        m_HourTimeSetting = m_DayTimeSetting / (float)HourOfDay;

        Common.GameSettingLO taxRanges = Common.GameSettingLO.Get("User_TaxRanges");
        m_TaxRanges = JsonConvert.DeserializeObject<List<float>>(taxRanges.Content);

        //非法数据取默认值
        if (m_ModelVo.TaxRate < m_TaxRanges[0] || m_ModelVo.TaxRate > m_TaxRanges[m_TaxRanges.Count - 1])
        {
            Common.GameSettingLO taxRate = Common.GameSettingLO.Get("User_TaxRate");
            // InvariantCulture makes a value such as "0.15" parse the same under every locale.
            m_ModelVo.TaxRate = float.Parse(taxRate.Content, System.Globalization.CultureInfo.InvariantCulture);
        }

        //重新登录奖励参数
        Common.GameSettingLO reLoginRewardMinTime = Common.GameSettingLO.Get("User_ReLoginRewardMinTime");
        m_ReLoginRewardMinTime = float.Parse(reLoginRewardMinTime.Content, System.Globalization.CultureInfo.InvariantCulture); 
        Common.GameSettingLO reLoginRewardRate = Common.GameSettingLO.Get("User_ReLoginBaseRewardRate");
        m_ReLoginBaseRewardRate = float.Parse(reLoginRewardRate.Content, System.Globalization.CultureInfo.InvariantCulture);
        Common.GameSettingLO reLoginPayRewardRate = Common.GameSettingLO.Get("User_ReLoginPayRewardRate");
        m_ReLoginPayRewardRate = float.Parse(reLoginPayRewardRate.Content, System.Globalization.CultureInfo.InvariantCulture);
        Common.GameSettingLO reLoginRewardMaxTimePay = Common.GameSettingLO.Get("User_ReLoginRewardMaxTimePay");
        m_ReLoginRewardMaxTimePay = float.Parse(reLoginRewardMaxTimePay.Content, System.Globalization.CultureInfo.InvariantCulture);

        //设置时间修正的偏移时间戳
        Singleton<TimerHeap>.Instance.ResetTime(m_ModelVo.Timestamp);
        InitLastDate();

        //添加到刷新管理器
        Singleton<UpdateManager>.Instance.AddHandler(this);
    }

    /// <summary>
    /// Starts a fresh game with new save data for the given name and mode. LastVersion is stamped
    /// with the running build and LogoutTime with the current time. The model then registers for
    /// updates and reports the new game to NetRecordModel.
    /// </summary>
    public void CreateUser(string name, GameModeType type)
    {
        //从加载的配置数据初始化时间参数
        Common.GameSettingLO dayTime = Common.GameSettingLO.Get("User_DayTime");
        m_DayTimeSetting = int.Parse(dayTime.Content);

        //创建玩家数据对象
        m_ModelVo = new UserModelVo();
        m_ModelVo.Name = name;
        m_ModelVo.GameModeType = type;

        m_ModelVo.RecordVo.Name = name;
        m_ModelVo.RecordVo.ModeType = type;

        m_ModelVo.LastVersion = Application.version;
        m_ModelVo.LogoutTime = UnbiasedTime.Instance.Now().ToBinary();

        //设置登入标记
        m_ModelVo.AccountID = string.Concat(TalkingDataGA.GetDeviceId(), "_", UnbiasedTime.Instance.Now().Ticks);
        m_GameModeLo = Model<UserModel, UserModelEventType>.Instance.GetGameModeLo(m_ModelVo.GameModeType);

        //保存时间种子(最后会保存到缓存中)
        InitLastDate();

        //添加至刷新管理器
        Singleton<UpdateManager>.Instance.AddHandler(this);

        Model<NetRecordModel, NetRecordModelEventType>.Instance.RecordNewGame();
    }

    /// <summary>
    /// 初始化缓存的时间数据.
    /// </summary>
    private void InitLastDate()
    {
        float time = Singleton<TimerHeap>.Instance.Timestamp;
        // Example with a 240-second day (10-second hours) at time 1000: day = floor(1000/240) = 4,
        // week = 4/7 = 0, and hour = floor(40/10) = 4.
        int day = Mathf.FloorToInt(time / m_DayTimeSetting);
        int week = day / WeekOfDay;
        int hour = Mathf.FloorToInt(time % m_DayTimeSetting / m_HourTimeSetting);

        m_LastDay = day;
        m_LastWeek = week;
        m_LasHour = hour;
    }

    /// <summary>
    /// 每帧刷新，用于派发时间操作的相关事件.
    /// </summary>
    /// <param name="deltaTime">两帧播放的真实时间间隔.</param>
    public void OnLateUpdate(float deltaTime)
    {
        float time = Singleton<TimerHeap>.Instance.Timestamp;
        int day = Mathf.FloorToInt(time / m_DayTimeSetting);
        int week = day / WeekOfDay;
        int hour = Mathf.FloorToInt(time % m_DayTimeSetting / m_HourTimeSetting);

        //如果大于一天时，表示是新的一天
        if (m_LastDay != day)
        {
            m_LastDay = day;
            m_ModelVo.PassDay++;

            // The day report must be written before the week report, because it adds the day's
            // MaintainCost into TempWeekReport.
            WriteDayReportInfo();

            // Passes the day index from the timestamp, not PassDay, as the per-mode best-day
            // value.
            UpdateRecordPassDay(day);

            // The week index can only change when the day index changes, so it is checked here;
            // DateWeekUpdate therefore fires before DateDayUpdate.
            if (m_LastWeek != week)
            {
                m_LastWeek = week;
                WriteWeekReportInfo();
                DispatchEvent(UserModelEventType.DateWeekUpdate);
            }

            DispatchEvent(UserModelEventType.DateDayUpdate);
            // Auto-saves once per in-game day, and only while in the Game stage.
            AutoSave();
        }

        //是否是新的小时
        if (m_LasHour != hour)
        {
            m_LasHour = hour;
            DispatchEvent(UserModelEventType.DateHourUpdate);
        }
    }

    /// <summary>
    /// 获得UI上面显示的日期文本
    /// </summary>
    public string GetDate()
    {
        float time = Singleton<TimerHeap>.Instance.Timestamp;
        // The displayed day is 1-based and the hour is zero-padded: time 1000 with a 240-second
        // day gives day 5 and "04:00", which replace %day% and %hour% in the localized GameDateStr
        // text.
        int day = Mathf.FloorToInt(time / m_DayTimeSetting) + 1;
        int hour = Mathf.FloorToInt(time % m_DayTimeSetting / m_HourTimeSetting);

        string minutes = hour.ToString();
        while (minutes.Length < 2)
        {
            minutes = "0" + minutes;
        }
        minutes += ":00";
        return LaMgr.GetLa("GameDateStr").Replace("%day%", day.ToString())
            .Replace("%hour%", minutes);
    }

    /// <summary>
    /// 获取总共过去了多少天
    /// </summary>
    public int GetTotalDay()
    {
        return m_ModelVo.PassDay;
    }

    public int GetHour()
    {
        // Returns the marker last set by OnLateUpdate or InitLastDate rather than a fresh
        // computation.
        return m_LasHour;
    }

    /// <summary>
    /// 获取今天剩余的秒数
    /// </summary>
    public float GetTodayLeftTime()
    {
        float current = Singleton<TimerHeap>.Instance.Timestamp;
        float passTime = current % m_DayTimeSetting;
        // Example: at time 1000 with a 240-second day, 40 seconds have passed, so 200 remain.
        float leftTime = m_DayTimeSetting - passTime;
        return leftTime;
    }

    /// <summary>
    /// The saved timestamp, updated only by SaveCacheData, while the live clock is
    /// TimerHeap.Timestamp; returns 0 when no data is loaded.
    /// </summary>
    public float Timestamp
    {
        get
        {
            if (m_ModelVo != null)
            {
                return m_ModelVo.Timestamp;
            }

            return 0;
        }
    }

    /// <summary>
    /// 获取玩家名字.
    /// </summary>
    public string UserName
    {
        get { return m_ModelVo.Name; }
    }

    /// <summary>
    /// 获得玩家所属的赋税等级.
    /// </summary>
    public float TaxRate
    {
        get { return m_ModelVo.TaxRate; }
    }

    /// <summary>
    /// Moves to the next entry of m_TaxRanges. IndexOf needs an exact float match, so a rate that
    /// is not in the list cannot be stepped. At the last entry nothing changes and no event fires.
    /// </summary>
    public void UpperTaxRate()
    {
        int index = m_TaxRanges.IndexOf(m_ModelVo.TaxRate);
        if (index < 0)
        {
            return; 
        }

        if (index < m_TaxRanges.Count - 1)
        {
            m_ModelVo.TaxRate = m_TaxRanges[index + 1];
            DispatchEvent(UserModelEventType.TaxRateUpdate);
        }
    }

    /// <summary>
    /// Mirror of UpperTaxRate: moves one entry down and stops at the first entry.
    /// </summary>
    public void LowerTaxRate()
    {
        int index = m_TaxRanges.IndexOf(m_ModelVo.TaxRate);
        if (index < 0)
        {
            return;
        }

        if (index > 0)
        {
            m_ModelVo.TaxRate = m_TaxRanges[index - 1];
            DispatchEvent(UserModelEventType.TaxRateUpdate);
        }
    }

    /// <summary>
    /// 获得或者设置背景音乐开关
    /// </summary>
    public bool MusicEnabled
    {
        get
        {
            SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
            return vo.MusicEnabled;
        }
        set
        {
            SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
            // Saving and the event happen only on an actual change, and the same holds for
            // SoundEnabled.
            if (vo.MusicEnabled != value)
            {
                vo.MusicEnabled = value;
                Singleton<UserCacheMananger>.Instance.SaveSetting();
                DispatchEvent(UserModelEventType.MusicEnabledUpdate);
            }
        }
    }

    /// <summary>
    /// 获得或者设置背后音效开关
    /// </summary>
    public bool SoundEnabled
    {
        get
        {
            SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
            return vo.SoundEnabled;
        }
        set
        {
            SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
            if (vo.SoundEnabled != value)
            {
                vo.SoundEnabled = value;
                Singleton<UserCacheMananger>.Instance.SaveSetting();
                DispatchEvent(UserModelEventType.SoundEnabledUpdate);
            }
        }
    }

    //统计性的数据，反映在顶部信息栏上
    #region 数据统计
    //统计每日的日志(在玩家的每日统计信息中写入的逻辑)
    private void WriteDayReportInfo()
    {
        // Closes the day. It stores today's building maintenance as a negative MaintainCost, adds
        // it to the week, and totals Result and ResearchResult. It then publishes a copy as
        // DayReport and starts an empty TempDayReport.
        if (m_ModelVo.TempDayReport != null)
        {
            m_ModelVo.TempDayReport.MaintainCost = -Model<BuildModel, BuildModelEventType>.Instance.GetTotalMaintain();
            m_ModelVo.TempWeekReport.MaintainCost += m_ModelVo.TempDayReport.MaintainCost;
            m_ModelVo.TempDayReport.Result = GetGoldReportResult(m_ModelVo.TempDayReport);
            m_ModelVo.TempDayReport.ResearchResult = GetResearchReportResult(m_ModelVo.TempDayReport);
            m_ModelVo.DayReport = m_ModelVo.TempDayReport.Clone<UserCountReportVo>();
            m_ModelVo.TempDayReport = new UserCountReportVo();
            DispatchEvent(UserModelEventType.DayReportLogUpdate);
            DispatchEvent(UserModelEventType.ReportLogUpdate);
        }
    }

    //统计每周的日志
    private void WriteWeekReportInfo()
    {
        // Closes the week the same way. Its MaintainCost was already accumulated day by day in
        // WriteDayReportInfo, so it is not recomputed here.
        if (m_ModelVo.TempWeekReport != null)
        {
            m_ModelVo.TempWeekReport.Result = GetGoldReportResult(m_ModelVo.TempWeekReport);
            m_ModelVo.TempWeekReport.ResearchResult = GetResearchReportResult(m_ModelVo.TempWeekReport);
            m_ModelVo.WeekReport = m_ModelVo.TempWeekReport.Clone<UserCountReportVo>();
            m_ModelVo.TempWeekReport = new UserCountReportVo();
            DispatchEvent(UserModelEventType.WeekReportLogUpdate);
            DispatchEvent(UserModelEventType.ReportLogUpdate);
        }
    }

    /// <summary>
    /// Signed sum of all gold entries, in which costs count with the sign they were logged with.
    /// Example: Tax 300, consume gold 150, MaintainCost -100 and BuildCost -50 give 300.
    /// </summary>
    private int GetGoldReportResult(UserCountReportVo vo)
    {
        return vo.Tax
           + vo.RiskerConsumeGold
           + vo.VisitorConsumeGold
           + vo.OtherIncome
           + vo.BuildCost
           + vo.MaintainCost
           + vo.OtherCost;
    }

    private int GetResearchReportResult(UserCountReportVo vo)
    {
        // Example: other reward 5, daily reward 20 and cost 10 give 15; unlike the gold costs,
        // ResearchCost is subtracted.
        return vo.ResearchOtherReward + vo.ResearchDailyReward - vo.ResearchCost;
    }

    /// <summary>
    /// Income only, without costs or other income; CheckReLoginRewards uses it as the per-day base
    /// for offline gold.
    /// </summary>
    private int GetGoldReportDailyValue(UserCountReportVo vo)
    {
        return vo.Tax + vo.RiskerConsumeGold + vo.VisitorConsumeGold;
    }

    /// <summary>
    /// Per-day base for offline research in CheckReLoginRewards.
    /// </summary>
    private int GetResearchReportDailyValue(UserCountReportVo vo)
    {
        return vo.ResearchDailyReward;
    }
    #endregion

    public string GetAccountID()
    {
        // Falls back to the bare device ID when no save data is loaded.
        if (m_ModelVo != null)
        {
            return m_ModelVo.AccountID;
        }
        return TalkingDataGA.GetDeviceId();
    }

    public void AutoSave()
    {
        // Outside the Game stage the call does nothing.
        if (Singleton<StageManager>.Instance.CurStageType != StageType.Game)
        {
            return;
        }

        // Every model writes its cache data first, and only then is the file saved through
        // SaveFile(0, true).
        Singleton<ModelManager>.Instance.SaveModelCacheData();
        Singleton<UserCacheMananger>.Instance.SaveFile(0, true);
    }

    /// <summary>
    /// 记录收税行为.
    /// </summary>
    /// <param name="gold">税收数量</param>
    public void AddTaxLog(int gold)
    {
        // Zero amounts are ignored, and every Add*Log method below does the same, so a zero call
        // dispatches no event.
        if (gold.Equals(0))
        {
            return;
        }
        m_ModelVo.TempDayReport.Tax += gold;
        m_ModelVo.TempWeekReport.Tax += gold;
        DispatchEvent(UserModelEventType.TaxLogUpdate);
    }

    /// <summary>
    /// 记录求生者消费的行为.
    /// </summary>
    /// <param name="gold">金币数量</param>
    public void AddRiskerConsumeLog(int gold)
    {
        if (gold.Equals(0))
        {
            return;
        }
        // RecordVo keeps lifetime totals, while TempDayReport and TempWeekReport hold the running
        // periods; each call counts as one consumption.
        m_ModelVo.RecordVo.RiskerConsumeAmount += 1;
        m_ModelVo.RecordVo.RiskerConsumeGold += gold;

        m_ModelVo.TempDayReport.RiskerConsumeAmount += 1;
        m_ModelVo.TempDayReport.RiskerConsumeGold += gold;

        m_ModelVo.TempWeekReport.RiskerConsumeAmount += 1;
        m_ModelVo.TempWeekReport.RiskerConsumeGold += gold;
        DispatchEvent(UserModelEventType.RiskerConsumeLogUpdate);
    }

    /// <summary>
    /// 记录游客消费的行为.
    /// </summary>
    /// <param name="gold">金币数量</param>
    public void AddVisitorConsumeLog(int gold)
    {
        if (gold.Equals(0))
        {
            return;
        }

        // Unlike the risker log, the lifetime record tracks only the gold here, not a count.
        m_ModelVo.RecordVo.VisitorConsumeGold += gold;

        m_ModelVo.TempDayReport.VisitorConsumeAmount += 1;
        m_ModelVo.TempDayReport.VisitorConsumeGold += gold;

        m_ModelVo.TempWeekReport.VisitorConsumeAmount += 1;
        m_ModelVo.TempWeekReport.VisitorConsumeGold += gold;

        DispatchEvent(UserModelEventType.VisitorConsumeLogUpdate);
    }

    /// <summary>
    /// 记录购物的记录.
    /// </summary>
    /// <param name="value">访问次数</param>
    public void AddVisitLog(int value)
    {
        if (value.Equals(0))
        {
            return;
        }

        // The period reports take the signed value, while the lifetime VisitAmount takes its
        // absolute value.
        m_ModelVo.TempDayReport.VisitCount += value;
        m_ModelVo.TempWeekReport.VisitCount += value;

        m_ModelVo.RecordVo.VisitAmount += Mathf.Abs(value);

        DispatchEvent(UserModelEventType.VisitCountLogUpdate);
    }

    /// <summary>
    /// 记录建设需要的金币数.
    /// </summary>
    /// <param name="value">金币数量</param>
    public void AddBuildCostLog(int value)
    {
        if (value.Equals(0))
        {
            return;
        }

        m_ModelVo.TempDayReport.BuildCost += value;
        m_ModelVo.TempWeekReport.BuildCost += value;

        // Build costs, like other costs, also go into the lifetime RecordVo.Gold with their given
        // sign.
        AddCostGoldLog(value);
    }

    /// <summary>
    /// 记录其它金币损失
    /// </summary>
    /// <param name="value">金币数值</param>
    public void AddOtherCostLog(int value)
    {
        if (value.Equals(0))
        {
            return;
        }

        m_ModelVo.TempDayReport.OtherCost += value;
        m_ModelVo.TempWeekReport.OtherCost += value;

        AddCostGoldLog(value);
    }

    /// <summary>
    /// 记录其它金币收入
    /// </summary>
    public void AddOtherIncomeLog(int gold)
    {
        if (gold.Equals(0))
        {
            return;
        }
        // Other income updates the reports only and dispatches no event.
        m_ModelVo.TempDayReport.OtherIncome += gold;
        m_ModelVo.TempWeekReport.OtherIncome += gold;
    }

    private void AddCostGoldLog(int value)
    {
        m_ModelVo.RecordVo.Gold += value;
    }

    /// <summary>
    /// 记录建设需要投入的研究值.
    /// </summary>
    /// <param name="value">科研值</param>
    public void AddResearchCostLog(int value)
    {
        if (value.Equals(0))
        {
            return;
        }

        m_ModelVo.TempDayReport.ResearchCost += value;
        m_ModelVo.TempWeekReport.ResearchCost += value;
        // The lifetime Research value collects costs with their given sign, while research rewards
        // go into ResearchReward as absolute values.
        m_ModelVo.RecordVo.Research += value;
        DispatchEvent(UserModelEventType.ResearchCostLogUpdate);
    }

    /// <summary>
    /// 记录其它研究值奖励的变化
    /// </summary>
    /// <param name="value">研究值数量</param>
    public void AddOtherResearchRewardLog(int value)
    {
        if (value.Equals(0))
        {
            return;
        }

        m_ModelVo.TempDayReport.ResearchOtherReward += value;
        m_ModelVo.TempWeekReport.ResearchOtherReward += value;
        m_ModelVo.RecordVo.ResearchReward += Mathf.Abs(value);
        DispatchEvent(UserModelEventType.ResearchRewardLogUpdate);
    }

    /// <summary>
    /// 记录每日研究值的变化
    /// </summary>
    /// <param name="value">研究值数量</param>
    public void AddDailyResearchRewardLog(int value)
    {
        if (value.Equals(0))
        {
            return;
        }

        m_ModelVo.TempDayReport.ResearchDailyReward += value;
        m_ModelVo.TempWeekReport.ResearchDailyReward += value;
        m_ModelVo.RecordVo.ResearchReward += Mathf.Abs(value);
        DispatchEvent(UserModelEventType.ResearchRewardLogUpdate);
    }

    public void AddKillEnemyLog(int value)
    {
        if (value.Equals(0))
        {
            return;
        }

        m_ModelVo.RecordVo.KillEnemy += Mathf.Abs(value);
        DispatchEvent(UserModelEventType.KillCountLogUpdate);
    }

    /// <summary>
    /// 获取玩家的记录信息
    /// </summary>
    public UserRecordVo GetRecordVo()
    {
        return m_ModelVo.RecordVo;
    }

    /// <summary>
    /// 获取日报表报的值.
    /// </summary>
    public UserCountReportVo GetDayReportVo()
    {
        return m_ModelVo.DayReport;
    }

    /// <summary>
    /// 获取周报表的值
    /// </summary>
    public UserCountReportVo GetWeekReportVo()
    {
        return m_ModelVo.WeekReport;
    }

    /// <summary>
    /// 已经度过的天数
    /// </summary>
    public int PassDay
    {
        get { return m_ModelVo.PassDay; }
    }

    /// <summary>
    /// 是否跳过序章步骤.
    /// </summary>
    public bool IsSkipGuide
    {
        get
        {
            return m_ModelVo.IsSkipGuide;
        }
        set
        {
            m_ModelVo.IsSkipGuide = value;
            DispatchEvent(UserModelEventType.SetSkipGuide);
        }
    }

    /// <summary>
    /// 获得1天需要多少秒
    /// </summary>
    public int OneDaySecond
    {
        get { return m_DayTimeSetting; }
    }

    /// <summary>
    /// 获得或设置游戏速度类型.
    /// </summary>
    public GameSpeedType GameSpeed
    {
        get
        {
            if (m_ModelVo != null)
            {
                return m_ModelVo.SpeedType;
            }
            return GameSpeedType.Normal;
        }
        set
        {
            m_ModelVo.SpeedType = value;
            // UpdateManager is resumed whenever a speed is set, before listeners are notified.
            Singleton<UpdateManager>.Instance.Resume();
            DispatchEvent(UserModelEventType.GameSpeedUpdate);
        }
    }

    public Common.GameModeConfigLO GameModeLo
    {
        get { return m_GameModeLo; }
    }

    public AppPlatformType AppPlatformType { get; set; }

    /// <summary>
    /// Linear scan of the configured modes: the first entry with a matching ModeType wins, and null
    /// is returned when none matches.
    /// </summary>
    public Common.GameModeConfigLO GetGameModeLo(GameModeType type)
    {
        Common.GameModeConfigLO configLo = null;
        foreach (var pair in Common.GameModeConfigLO.Dictionary)
        {
            if (pair.Value.ModeType == type)
            {
                configLo = pair.Value;
                break;
            }
        }
        return configLo;
    }

    public bool IsFreeAd(AdStageType type)
    {
        // A mode without a FreeAd list grants no free ads.
        if (m_GameModeLo != null && m_GameModeLo.FreeAd != null)
        {
            if (m_GameModeLo.FreeAd.Contains(type))
            {
                return true;
            }
        }
        return false;
    }

    public float GetGameModeRewardRate(RewardType type)
    {
        // A type missing from the mode's table uses a multiplier of 1.0, and
        // GetGameModeProConsumeRate does the same.
        if (m_GameModeLo.RewardsRate.ContainsKey(type))
        {
            return m_GameModeLo.RewardsRate[type];
        }
        return 1.0f;
    }

    public float GetGameModeProConsumeRate(ActorProType type)
    {
        if (m_GameModeLo.ProConsumeRate.ContainsKey(type))
        {
            return m_GameModeLo.ProConsumeRate[type];
        }
        return 1.0f;
    }

    /// <summary>
    /// Keeps the highest day value per game mode in the shared settings. It then copies level,
    /// building count, days, time and residents from the other models into RecordVo and saves both
    /// the record and the settings.
    /// </summary>
    private void UpdateRecordPassDay(int passDay)
    {
        SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
        GameModeType type = m_ModelVo.GameModeType;
        if (!vo.GameDayRecords.ContainsKey(type))
        {
            vo.GameDayRecords.Add(m_ModelVo.GameModeType, passDay);
        }
        else if (vo.GameDayRecords[type] < passDay)
        {
            vo.GameDayRecords[type] = passDay;
        }

        m_ModelVo.RecordVo.PassDay = this.PassDay;
        m_ModelVo.RecordVo.PassTime = Singleton<TimerHeap>.Instance.Timestamp;
        m_ModelVo.RecordVo.Level = Model<ExploreModel, ExploreModelEventType>.Instance.GetExploreRuleLo().Level;
        m_ModelVo.RecordVo.BuildAmount = Model<BuildModel, BuildModelEventType>.Instance.GetBuildAmount();
        m_ModelVo.RecordVo.PassDay = this.PassDay;
        m_ModelVo.RecordVo.Resident = Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount;
        m_ModelVo.RecordVo.ResidentMax = Model<RiskerModel, RiskerModelEvent>.Instance.ResidentMax;

        Singleton<UserCacheMananger>.Instance.SaveUserRecord(m_ModelVo.RecordVo);
        Singleton<UserCacheMananger>.Instance.SaveSetting();
        
    }

    public void CheckReLoginRewards()
    {
        // No offline reward is given on PC or outside the Game stage.
        if (this.AppPlatformType == AppPlatformType.PC)
        {
            return;
        }

        if (Singleton<StageManager>.Instance.CurStageType != StageType.Game)
        {
            return;
        }

        DateTime now = UnbiasedTime.Instance.Now();
        DateTime logoutTime = DateTime.FromBinary(m_ModelVo.LogoutTime);
        // Elapsed time is real clock time since LogoutTime, not the in-game timestamp, and it must
        // exceed User_ReLoginRewardMinTime.
        long ticks = now.Ticks - logoutTime.Ticks;
        TimeSpan ts = new TimeSpan(ticks);
        float passSencods = (float)ts.TotalSeconds;
        if (passSencods > 0 && passSencods > m_ReLoginRewardMinTime)
        {
            int goldValue = 0;
            int researchValue = 0;

            // The last closed day's income and daily research reward form the per-day base; before
            // any day has closed, configured base values are used instead.
            if (m_ModelVo.DayReport != null)
            {
                goldValue = GetGoldReportDailyValue(m_ModelVo.DayReport);
                researchValue = GetResearchReportDailyValue(m_ModelVo.DayReport);
            }
            else
            {
                goldValue = int.Parse(Common.GameSettingLO.Get("User_ReLoginRewardBaseGold").Content);
                researchValue = int.Parse(Common.GameSettingLO.Get("User_ReLoginRewardBaseResearch").Content);
            }

            float reLoginMaxTime = GetReLoginMaxTime();
            // Offline time is capped, then converted to in-game days. Example: base gold 200, 480
            // seconds offline under a larger cap, 240-second days and a base rate of 0.5 give
            // ceil(200 × 2 × 0.5) = 200 gold.
            float passTime = Mathf.Min(passSencods, reLoginMaxTime);
            float passDays = passTime / m_DayTimeSetting;

            if (goldValue > 0)
            {
                goldValue = Mathf.CeilToInt(goldValue * passDays * m_ReLoginBaseRewardRate);
            }

            if (researchValue > 0)
            {
                researchValue = Mathf.CeilToInt(researchValue * passDays * m_ReLoginBaseRewardRate);
            }

            if (goldValue > 0 || researchValue > 0)
            {
                // A still-unclaimed reward is granted at factor 1 before it is replaced.
                if (m_ReLoginRewards != null)
                {
                    WritReLoginRewards();
                }

                m_ReLoginRewards = new RewardList();
                if (goldValue > 0)
                {
                    m_ReLoginRewards.AddReward(RewardType.Gold, goldValue);
                }
                if (researchValue > 0)
                {
                    m_ReLoginRewards.AddReward(RewardType.Research, researchValue);
                }

                // The panel receives the uncapped elapsed seconds together with the reward list
                // computed from the capped time.
                Singleton<UIManager>.Instance.Open(typeof(ReLoginRewardPanel), passSencods, m_ReLoginRewards);
            }
        }
    }

    public float GetReLoginMaxTime()
    {
        // Players with a MoreOfflineReward purchase get the paid cap; everyone else gets the
        // mode's BaseReloginRewardTime.
        if (this.HasPayInfo(PayItemType.MoreOfflineReward))
        {
            return m_ReLoginRewardMaxTimePay;
        }
        return m_GameModeLo.BaseReloginRewardTime;
    }

    public float GetReLoginFreeMaxTime()
    {
        return m_GameModeLo.BaseReloginRewardTime;
    }

    public float GetReLoginPayMaxTime()
    {
        return m_ReLoginRewardMaxTimePay;
    }

    public RewardList GetReLoginRewards()
    {
        return m_ReLoginRewards;
    }

    public float GetReLoginRewardPayFactor()
    {
        return m_ReLoginPayRewardRate;
    }

    public bool IsFirstGame()
    {
        SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
        // True when the settings hold no saved per-mode records.
        if (vo == null || vo.RecordStore == null || vo.RecordStore.Count <= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grants the pending reward scaled by factor, optionally shown through PopRewards first, then
    /// clears it so that SaveCacheData updates LogoutTime again.
    /// </summary>
    public void WritReLoginRewards(float factor = 1, bool isPop = true)
    {
        if (m_ReLoginRewards != null)
        {
            if (isPop)
            {
                m_ReLoginRewards.PopRewards(factor, true);
            }
            m_ReLoginRewards.WriteInFactor(factor, false, true);
            m_ReLoginRewards = null;
        }
    }

    public bool HasPayInfo(PayItemType type)
    {
        // The enum overloads use the enum name as the dictionary key.
        return HasPayInfo(type.ToString());
    }

    public bool HasPayInfo(string key)
    {
        SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
        if (vo != null && vo.PayInfos != null)
        {
            // A key counts as bought only when its count is above zero.
            if (vo.PayInfos.ContainsKey(key) && vo.PayInfos[key] > 0)
            {
                return true;
            }
        }
        return false;
    }

    public int GetPayCount(PayItemType type)
    {
        return GetPayCount(type.ToString());
    }

    public int GetPayCount(string key)
    {
        SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
        if (vo != null && vo.PayInfos != null)
        {
            if (vo.PayInfos.ContainsKey(key))
            {
                return vo.PayInfos[key];
            }
        }
        return 0;
    }

    public void SetPayInfo(PayItemType type, int count, bool isOverly = false)
    {
        SetPayInfo(type.ToString(), count, isOverly);
    }

    public void SetPayInfo(string key, int count, bool isOverly = false)
    {
        SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
        if (vo != null)
        {
            if (vo.PayInfos == null)
            {
                vo.PayInfos = new Dictionary<string, int>();
            }
            if (!vo.PayInfos.ContainsKey(key))
            {
                vo.PayInfos.Add(key, 0);
            }
            // With isOverly the count replaces the stored value; otherwise it is added, so 2
            // followed by 3 gives 5.
            if (isOverly)
            {
                vo.PayInfos[key] = count;
            }
            else
            {
                vo.PayInfos[key] += count;
            }

            // Every change saves the settings, auto-saves the game and notifies listeners.
            Singleton<UserCacheMananger>.Instance.SaveSetting();
            AutoSave();
            DispatchEvent(UserModelEventType.PayInfoUpdate);
        }
    }

    public Dictionary<string, int> GetPayInfos()
    {
        SettingVo vo = Singleton<UserCacheMananger>.Instance.GetSetting();
        if (vo != null)
        {
            return vo.PayInfos;
        }
        return null;
    }

    public string TownName
    {
        get { return m_ModelVo.Name; }
    }

    public long LogoutTime
    {
        get { return m_ModelVo.LogoutTime; }
    }

    public override void SaveCacheData()
    {
        // Stores the live clock and the running build version, so the next load can restore the
        // time and detect an older save.
        m_ModelVo.Timestamp = Singleton<TimerHeap>.Instance.Timestamp;
        m_ModelVo.LastVersion = Application.version;

        // LogoutTime is refreshed only when no offline reward is pending, so saving before
        // claiming does not restart the offline period.
        if (GetReLoginRewards() == null)
        {
            m_ModelVo.LogoutTime = UnbiasedTime.Instance.Now().ToBinary();
        }

        // Passes PassDay here, whereas OnLateUpdate passes the day index.
        UpdateRecordPassDay(this.PassDay);

        Singleton<UserCacheMananger>.Instance.SaveCache(this.ModelName, null, m_ModelVo);
    }

    public UserModelVo GetUserModelVo()
    {
        return m_ModelVo;
    }

    public override void ClearCacheData()
    {
        m_ModelVo = null;
        // The value -1 never equals a computed index; m_LastWeek is not reset.
        m_LastDay = -1;
        m_LasHour = -1;

        //从刷新管理器中卸载
        Singleton<UpdateManager>.Instance.RemoveHandler(this);

        Singleton<UserCacheMananger>.Instance.ClearCache();
        base.ClearCacheData();
    }
}
