/*
 * Grants or takes a stack of one item in an actor's package as a reward. Init also loads the item
 * config, which supplies Name, and IsOverlay is false for this type. WriteIn floors amount times
 * factor and FixFactor, with no nature rate, and builds new item data for that count. Costs check
 * and remove the floored amount by item code.
 */
using UnityEngine;

/// <summary>
/// 角色道具奖励对象解析
/// </summary>
public class ActorItemRewardParser : BaseRewardParser
{
    private Items.ItemConfigLO m_ItemLo;

    public override void Init(jsonDataLo.RewardLo lo)
    {
        m_Type = lo.Type;
        m_Code = lo.Code;
        m_Amount = lo.Amount;

        m_ItemLo = Items.ItemConfigLO.Get(m_Code);
    }

    public override bool IsOverlay { get { return false; } }

    public override RewardTargetType TargetType { get { return RewardTargetType.Risker; } }

    public override int GetResultAmount(float factor = 1f)
    {
        return Mathf.CeilToInt(m_Amount * factor * FixFactor);
    }

    public override bool CheckEnoughCost(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        // HasItem is asked for the same floored count that CostIn removes.
        return actor != null && actor.HasItem(m_Code, Mathf.FloorToInt(m_Amount * factor));
    }

    public override bool WriteIn(long id, float factor = 1f, bool isCrit = false)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null)
        {
            // Example: amount 3 at factor 0.5 with FixFactor 1 writes floor(1.5) = 1 item.
            int count = Mathf.FloorToInt(m_Amount * factor * FixFactor);

            ItemVoData itemVoData = Model<ItemModel, BaseModelEvent>.Instance.GetNewItemVoDate(m_Code, count);
            actor.AddItemToPackage(itemVoData);
            // The popup gets the item config from the new item data.
            RewardPopArgs popArgs = ActorProUtils.GetRewardPopArgs(actor.Id.ToString(), Type, count, itemVoData.Lo, isCrit);
            if (popArgs != null)
            {
                actor.PopReward(popArgs);
            }
        }

        return true;
    }

    public override bool CostIn(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null) { actor.RemoveItemFromPackage(m_Code, Mathf.FloorToInt(m_Amount * factor)); }

        return true;
    }

    public override string Name { get { return m_ItemLo.Name; } }

    #region 回收相关

    public override void Impl() { }

    public override void Recover()
    {
        // Clears the type and item config before the parser goes back to the pool.
        m_Type = RewardType.Null;

        m_ItemLo = null;
    }

    #endregion 回收相关
}
