/*
 * Buys one unit of a shop item after a timed wait scaled by shopping speed, then equips it on the
 * actor. It follows the same flow as the use-item purchase. Progress goes to WorkProgress,
 * Complete re-checks stock and gold before paying, and the behaviour completes even when nothing
 * was bought.
 */
using UnityEngine;

///<summary>
/// 购买更好装备行为解析器
/// </summary>
public class BuyBetterEquipBehaviourParser : TimeProgressBehaviourParser
{
    public override bool IsValid()
    {
        return true;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        base.Execute();

        m_Actor.WorkProgress = 0;
        BuildProxy shop = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (shop != null && shop.HasItem(m_Vo.BuyItem, 1))
        {
            // The duration is the item time divided by 1 + ShoppingSpeed, with the divisor clamped
            // to at least 0.1. A time of 6 with a speed of 0.5 gives 4.
            float duration = shop.GetItem(m_Vo.BuyItem).Lo.Time / Mathf.Clamp(1 + m_Actor.ShoppingSpeed, 0.1f, int.MaxValue); // 加上采购速度
            StartTime(duration);
        }
        else
        {
            BreakOff();
        }
    }

    protected override void ProgressHandler(float progress)
    {
        m_Actor.WorkProgress = progress;
    }

    public override void Stop()
    {
        m_Actor.WorkProgress = 0;
        base.Stop();
    }

    public override void BreakOff()
    {
        m_Actor.WorkProgress = 0;
        base.BreakOff();
    }

    protected override void Complete()
    {
        m_Actor.WorkProgress = 0;
        BuildProxy shop = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        // Checked again after the wait because the stock may have changed. Too little gold skips
        // the purchase but the behaviour still completes.
        if (shop != null && shop.HasItem(m_Vo.BuyItem, 1))
        {
            ItemVoData itemData = shop.GetItem(m_Vo.BuyItem);
            if (m_Actor.Gold >= itemData.Lo.Price)
            {
                shop.RemoveItemFromStore(m_Vo.BuyItem, 1);
                // The item is equipped before the price is deducted. The price then moves from the
                // actor's gold to the wallet and is logged as a consume entry.
                m_Actor.EquipItem(itemData);
                m_Actor.Gold -= itemData.Lo.Price;
                Model<WalletModel, WalletModelEvent>.Instance.Gold += itemData.Lo.Price;

                RewardPopArgs popArgs = ActorProUtils.GetRewardPopArgs(shop.Id.ToString(), RewardType.Gold, itemData.Lo.Price, null, false);
                if (popArgs != null)
                {
                    shop.PopReward(popArgs);
                }

                Model<UserModel, UserModelEventType>.Instance.AddRiskerConsumeLog(itemData.Lo.Price);
            }
        }
        base.Complete();
    }
}
