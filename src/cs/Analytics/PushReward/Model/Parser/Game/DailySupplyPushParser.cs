/*
 * Runs the daily supply reward push. On each day change it re-runs the trigger check, which holds
 * while PushRewardModel reports the supply as not yet claimed. A click opens the daily supply
 * panel with this parser's Id. WriteRewards grants gold from the current explore rule, scaled by
 * factor, logs it as other income and shows the reward pop. It then records today as claimed and
 * re-checks, so the push turns off until the next day.
 */
using Map;

/// <summary>
/// Version:1.0.0
/// Descript:激励广告-每日补给
/// 今天还没领取时推送有效；点击打开每日补给面板，按倍率领取探索等级对应的金币
/// </summary>
public class DailySupplyPushParser : BuffPushRewardParser
{
    #region override

    protected override void AddCareEventListeners()
    {
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.DateDayUpdate, CareEventUpdateHandler);
    }

    protected override void RemoveCareEventListeners()
    {
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateDayUpdate, CareEventUpdateHandler);
    }

    protected override bool IsTrigger(object args = null)
    {
        return Model<PushRewardModel, PushRewardModelEventType>.Instance.HasDailySupply();
    }
    #endregion

    #region const private

    private void CareEventUpdateHandler(IEventListener<UserModelEventType> target, object args)
    {
        TriggerHandler(null);
    }
    #endregion

    #region public

    public override void ClickHandler()
    {
        // A click while the push is not valid does nothing.
        if (IsValid)
        {
            Singleton<UIManager>.Instance.Open(typeof(DailySupplyPanel), Id);
        }
    }

    public override void WriteRewards(float factor = 1)
    {
        // Leaving early when not valid stops a second claim on the same day.
        if (!IsValid)
        {
            return;
        }
        ExploreRuleLO ruleLo = Model<ExploreModel, ExploreModelEventType>.Instance.GetExploreRuleLo();
        RewardList rewards = Singleton<PoolManager>.Instance.Impl<RewardList>();
        rewards.AddReward(RewardType.Gold, ruleLo.DailySupplyGold);
        Model<UserModel, UserModelEventType>.Instance.AddOtherIncomeLog(rewards.GetAmount(RewardType.Gold, factor));
        rewards.PopRewards(factor, true);
        rewards.WriteInFactor(factor);

        // 领取后今天不再有效，第二天再推送
        Model<PushRewardModel, PushRewardModelEventType>.Instance.LastDrawDailySupplyDay = Model<UserModel, UserModelEventType>.Instance.PassDay;
        // The check runs after the day is stored, so HasDailySupply sees the new value.
        TriggerHandler(null);
    }
    #endregion
}
