/// <summary>
/// Fills a day or week report sheet with eleven gold and research figures read from the user model.
/// The page type comes from the first open argument and picks which report object Refresh asks for.
/// Any other type, or a null report, sets every field to "-". While its events are attached, it
/// listens for the model's report log update and redraws the whole sheet each time.
/// </summary>
public class TownReportSubPanel : SubPanel 
{
    private AdvancedText m_TaxText;
    private AdvancedText m_ResidentIncomeText;
    private AdvancedText m_VisitorIncomeIncomeText;
    private AdvancedText m_BuildText;
    private AdvancedText m_MaintainText;
    private AdvancedText m_OtherCostText;
    private AdvancedText m_OtherIncomeText;
    private AdvancedText m_ResearchIncomeText;
    private AdvancedText m_ResearchCostText;
    private AdvancedText m_GoldTotalText;
    private AdvancedText m_ResearchTotalText;

    /// <summary>
    /// Only DayReport and WeekReport produce data; other values such as Info fall through to the
    /// dash display.
    /// </summary>
    TownInfoPageType m_Type;

    /// <summary>
    /// Each value text is looked up once by child name, and Refresh later writes to all eleven
    /// without null checks.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        m_TaxText = opLogicBase.GetComponent<AdvancedText>("TaxValueText");
        m_ResidentIncomeText = opLogicBase.GetComponent<AdvancedText>("ResidentIncomeValueText");
        m_VisitorIncomeIncomeText = opLogicBase.GetComponent<AdvancedText>("VisitorIncomeValueText");
        m_BuildText = opLogicBase.GetComponent<AdvancedText>("BuildValueText");
        m_MaintainText = opLogicBase.GetComponent<AdvancedText>("MaintainValueText");
        m_OtherCostText = opLogicBase.GetComponent<AdvancedText>("OtherCostValueText");
        m_OtherIncomeText = opLogicBase.GetComponent<AdvancedText>("OtherIncomeValueText");
        m_ResearchIncomeText = opLogicBase.GetComponent<AdvancedText>("ResearchIncomeValueText");
        m_ResearchCostText = opLogicBase.GetComponent<AdvancedText>("ResearchCostValueText");
        m_GoldTotalText = opLogicBase.GetComponent<AdvancedText>("TotalGoldIncomeValueText");
        m_ResearchTotalText = opLogicBase.GetComponent<AdvancedText>("TotalResearchValueText");
    }

    public override void Open(params object[] arg)
    {
        // The type is stored before base.Open, so any refresh triggered during the base opening
        // already sees the new page.
        m_Type = (TownInfoPageType)arg[0];
        base.Open(arg);
    }

    public override void Refresh()
    {
        // Stays null for page types not handled below, which sends them to the placeholder branch.
        UserCountReportVo vo = null;
        switch (m_Type)
        {
            case TownInfoPageType.DayReport:
                vo = Model<UserModel, UserModelEventType>.Instance.GetDayReportVo();
                break;
            case TownInfoPageType.WeekReport:
                vo = Model<UserModel, UserModelEventType>.Instance.GetWeekReportVo();
                break;
        }

        if (vo != null)
        {
            // All eleven figures go through GetSimpleValue with the same second argument, so they
            // share one format. The two totals are read from Result and ResearchResult, not summed
            // here.
            m_TaxText.text = StringUtils.GetSimpleValue(vo.Tax, true);
            m_ResidentIncomeText.text = StringUtils.GetSimpleValue(vo.RiskerConsumeGold, true);
            m_VisitorIncomeIncomeText.text = StringUtils.GetSimpleValue(vo.VisitorConsumeGold, true);
            m_BuildText.text = StringUtils.GetSimpleValue(vo.BuildCost, true);
            m_MaintainText.text = StringUtils.GetSimpleValue(vo.MaintainCost, true);
            m_OtherCostText.text = StringUtils.GetSimpleValue(vo.OtherCost, true);
            m_OtherIncomeText.text = StringUtils.GetSimpleValue(vo.OtherIncome, true);
            m_ResearchIncomeText.text = StringUtils.GetSimpleValue(vo.ResearchDailyReward, true);
            m_ResearchCostText.text = StringUtils.GetSimpleValue(vo.ResearchCost, true);
            m_GoldTotalText.text = StringUtils.GetSimpleValue(vo.Result, true);
            m_ResearchTotalText.text = StringUtils.GetSimpleValue(vo.ResearchResult, true);
        }
        else
        {
            // A dash per field overwrites numbers left from a previously shown report, since the
            // texts otherwise keep their old contents.
            m_TaxText.text = "-";
            m_ResidentIncomeText.text = "-";
            m_VisitorIncomeIncomeText.text = "-";
            m_BuildText.text = "-";
            m_MaintainText.text = "-";
            m_OtherCostText.text = "-";
            m_OtherIncomeText.text = "-";
            m_ResearchIncomeText.text = "-";
            m_ResearchCostText.text = "-";
            m_GoldTotalText.text = "-";
            m_ResearchTotalText.text = "-";
        }
    }

    #region 事件
    void ReportLogUpdateHandler(IEventListener<UserModelEventType> target, object args)
    {
        // Redraws with the stored page type and ignores the event argument.
        Refresh();
    }
    #endregion

    #region 链式调用
    protected override void AddEvent()
    {
        base.AddEvent();
        // The listener is added after the base events and removed before them, mirroring the
        // order.
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.ReportLogUpdate, ReportLogUpdateHandler);
    }
    protected override void RemoveEvent()
    {
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.ReportLogUpdate, ReportLogUpdateHandler);
        base.RemoveEvent();
    }
    #endregion
}
