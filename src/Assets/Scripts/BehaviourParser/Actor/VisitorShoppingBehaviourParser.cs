/*
 * Lets a visitor buy one unit of m_Vo.BuyItem from the target building. Execute removes the item
 * from the store, adds its price to the wallet gold and the consume log, raises the visitor's
 * shopping count and starts a timer scaled by ShoppingSpeed. Complete shows a gold reward pop over
 * the building only when m_AddGold is set; otherwise it breaks off.
 */
using UnityEngine;

/// <summary>
/// 游客购物行为解析器
/// </summary>
public class VisitorShoppingBehaviourParser : TimeProgressBehaviourParser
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

        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build != null)
        {
            if (build.HasItem(m_Vo.BuyItem, 1))
            {
                ItemVoData itemData = build.GetItem(m_Vo.BuyItem);
                build.RemoveItemFromStore(m_Vo.BuyItem,1);
                //增加金币
                Model<WalletModel,WalletModelEvent>.Instance.Gold += itemData.Lo.Price;
                // m_AddGold only drives the reward pop in Complete. Stop and BreakOff zero it,
                // while the gold already added stays in the wallet.
                m_AddGold = itemData.Lo.Price;
                Model<UserModel, UserModelEventType>.Instance.AddVisitorConsumeLog(itemData.Lo.Price);
                VisitorActor vActor = m_Actor as VisitorActor;
                vActor.VisitorShoppingCount++;
  
                // The divisor is clamped to at least 0.1: Time 6 with ShoppingSpeed 0.5 gives 4
                // seconds, and a ShoppingSpeed of -2 gives 6 / 0.1 = 60 seconds.
                float time = itemData.Lo.Time / Mathf.Clamp(1 + m_Actor.ShoppingSpeed, 0.1f, int.MaxValue);
                StartTime(time);
                return;
            }
        }

        BreakOff();
    }

    protected override void ProgressHandler(float progress)
    {
        m_Actor.WorkProgress = progress;
    }

    public override void Stop()
    {
        m_AddGold = 0;
        m_Actor.WorkProgress = 0;
        base.Stop();
    }

    public override void BreakOff()
    {
        m_AddGold = 0;
        m_Actor.WorkProgress = 0;
        base.BreakOff();
    }

    protected override void Complete()
    {
        if (m_AddGold > 0)
        {
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
            if (build != null)
            {
                RewardPopArgs popArgs = ActorProUtils.GetRewardPopArgs(build.Id.ToString(), RewardType.Gold, m_AddGold, null, false);
                if (popArgs != null)
                {
                    build.PopReward(popArgs);
                }
            }
            m_AddGold = 0;
            base.Complete();
        }
        else
        {
            BreakOff();
        }
    }

    private int m_AddGold;
}
