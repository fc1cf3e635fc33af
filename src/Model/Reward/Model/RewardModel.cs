/*
 * Builds pooled RewardList objects from reward entries or from a RewardConfigLO, and creates the
 * parser that handles a given RewardType. Register fills a fixed RewardType-to-class map once,
 * from InitModelCacheData, and GetParser depends on it having run. For a config, the base rewards
 * are added as listed and at most one entry is drawn by weight from the one-off random pool.
 * Nothing is persisted, so SaveCacheData is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Task;
using jsonDataLo;
using Rewards;
/// <summary>
/// Version:1.0.0
/// Date:2019/11/15
/// </summary>
public class RewardModel : Model<RewardModel, BaseModelEvent>
{
    /// <summary>
    /// Holds parser classes, not instances, so GetParser takes an instance from the pool on every
    /// call.
    /// </summary>
    Dictionary<RewardType, Type> m_ParserStore;

    #region inheritance
    public override string ModelName
    {
        get
        {
            return "RewardModel";
        }
    }
    
    public override void InitModelCacheData()
    {
        Register();
    }
    
    private void Register()
    {
        // The null check lets Register run more than once without Add throwing on duplicate keys.
        // ClearCacheData leaves the map in place.
        if (m_ParserStore == null)
        {
            m_ParserStore = new Dictionary<RewardType, Type>();
            m_ParserStore.Add(RewardType.Gold, typeof(GoldRewardParser));
            m_ParserStore.Add(RewardType.Gem, typeof(GemRewardParser));
            m_ParserStore.Add(RewardType.ActorItem, typeof(ActorItemRewardParser));
            m_ParserStore.Add(RewardType.ActorHp, typeof(ActorHpRewardParser));
            m_ParserStore.Add(RewardType.ActorExp, typeof(ActorExpRewardParser));
            m_ParserStore.Add(RewardType.ActorGold, typeof(ActorGoldRewardParser));
            m_ParserStore.Add(RewardType.ActorEnergy, typeof(ActorEnergyRewardParser));
            m_ParserStore.Add(RewardType.ActorHealth, typeof(ActorHealthRewardParser));
            m_ParserStore.Add(RewardType.ActorSatiation, typeof(ActorSatiationRewardParser));
            m_ParserStore.Add(RewardType.ActorRecreation, typeof(ActorRecreationRewardParser));
            
            m_ParserStore.Add(RewardType.Research, typeof(ResearchRewardParser));
        }
    }

    public RewardList GetRewardList()
    {
        return Singleton<PoolManager>.Instance.Impl<RewardList>();
    }

    /// <summary>
    /// Returns null for a null or empty list rather than an empty RewardList, so callers must check
    /// before using the result.
    /// </summary>
    public RewardList GetRewardList(List<RewardLo> list, float factor = 1)
    {
        if (list != null && list.Count > 0)
        {
            RewardList rewardList = Singleton<PoolManager>.Instance.Impl<RewardList>();
            rewardList.AddRewards(list);
            
            return rewardList;
        }
        return null;
    }
    
    /// <summary>
    /// Returns null only when lo is null. Otherwise the list may hold the base rewards, one
    /// weighted random reward, both, or nothing.
    /// </summary>
    public RewardList GetRewardList(RewardConfigLO lo, float factor = 1)
    {
        if (lo != null)
        {
            RewardList rewardList = Singleton<PoolManager>.Instance.Impl<RewardList>();
            if (lo.BaseRewards != null)
            {
                rewardList.AddRewards(lo.BaseRewards);
            }

            if (lo.OnceRandomRewards != null)
            {
                if (lo.OnceRandomRewards.Count > 0)
                {
                    RewardLo random = GetOnceHitReward(lo.OnceRandomRewards);          
                    if (random != null)
                    {
                        rewardList.AddReward(random);
                    }
                }
            }
            
            return rewardList;
        }
        return null;
    }
    
    /// <summary>
    /// An unregistered type logs an error and returns null. This method reads m_ParserStore, which
    /// stays null until Register runs.
    /// </summary>
    public IRewardParser GetParser(RewardType type)
    {
        if (m_ParserStore.ContainsKey(type))
        {
            Type parserClass = m_ParserStore[type];
            return Singleton<PoolManager>.Instance.Impl(parserClass) as IRewardParser;
        }
        else
        {
            Singleton<LogMgr>.Instance.LogError("找不到对应的奖励类型解析器:", type.ToString());
            return null;
        }
    }
    
    /// <summary>
    /// Flattens every dictionary into parallel lists, using each key as the weight of its value,
    /// then lets RandomUtils.GetWeightHit pick an index. For example, [{30: a}, {70: b}] gives
    /// weights 30, 70 and rewards a, b. A negative index yields null. Because weights are keys, two
    /// rewards with equal weight must sit in different dictionaries.
    /// </summary>
    private RewardLo GetOnceHitReward(List<Dictionary<int, RewardLo>> config)
    {
        if (config != null && config.Count > 0)
        {
            List<int> weights = new List<int>();
            List<RewardLo> rewards = new List<RewardLo>();
            for (int i = 0, imax = config.Count; i < imax; i++)
            {
                foreach (var kv in config[i])
                {
                    weights.Add(kv.Key);
                    rewards.Add(kv.Value);
                }
            }
            int index = RandomUtils.GetWeightHit(weights);
            if (index >= 0)
            {
                return rewards[index];
            }
        }
        
        return null;
    }

    public override void SaveCacheData()
    {
        
    }

    public override void ClearCacheData()
    {
        base.ClearCacheData();
    }
    #endregion
}
