/// <summary>
/// 用户统计报表的包装类
/// </summary>
public class UserCountReportVo : BaseVo
{
    /// <summary>
    /// MaintainCost is stored as a negative number by UserModel.
    /// </summary>
    public int Tax;
    public int RiskerConsumeAmount;
    public int RiskerConsumeGold;
    public int VisitorConsumeAmount;
    public int VisitorConsumeGold;
    public int VisitCount;
    public int BuildCost;
    public int MaintainCost;
    public int OtherCost;
    public int OtherIncome;
    public int ResearchCost;
    public int ResearchOtherReward;
    public int ResearchDailyReward;
    /// <summary>
    /// Gold balance: tax, consume gold, other income and the signed cost entries summed.
    /// </summary>
    public int Result;
    /// <summary>
    /// Other reward plus daily reward minus ResearchCost.
    /// </summary>
    public int ResearchResult;
}
