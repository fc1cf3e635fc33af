/*
 * Owns the push-reward parsers. One PushRewardVo per config id is loaded from the user cache, or
 * built from PushRewardConfigLO.Dictionary when no cache exists. Init then creates a pooled parser
 * for each entry and keys it by id. Clicks, reward writes, skips and validity queries are routed
 * by id to the matching parser, and each parser's Update event is re-dispatched from this model.
 * InitModelCacheData must run before Init, and ClearCacheData returns the parsers to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Player;

/// <summary>
/// Version:1.0.0
/// Date:2019/09/23
/// Descript:激励视频模块
/// </summary>
public class PushRewardModel : Model<PushRewardModel, PushRewardModelEventType>
{
    Dictionary<int, IPushRewardParser> m_ParserStore = new Dictionary<int, IPushRewardParser>();
    
    private PushRewardModelVo m_ModelVo;
    
    #region Inheritance
    public override string ModelName
    {
        get
        {
            return "PushRewardModel";
        }
    }
    
    public override void InitModelCacheData()
    {
        // A cached store is used as loaded. Only when none exists is a fresh entry made for every
        // configured id, with EndCoolTime left at 0.
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<PushRewardModelVo>(ModelName);
        
        if (m_ModelVo == null)
        {
            m_ModelVo = new PushRewardModelVo();

            foreach (var item in PushRewardConfigLO.Dictionary)
            {
                PushRewardVo vo = new PushRewardVo();
                vo.Id = item.Key;
                m_ModelVo.Store.Add(vo.Id, vo);
            }
        }
    }
    
    /// <summary>
    /// Needs m_ModelVo to be loaded first. The parser class is resolved from the config's Parser
    /// type name and taken from the pool. The Update listener is attached before parser.Init, so
    /// anything raised during Init is already relayed. A repeated parser Id makes Dictionary.Add
    /// throw.
    /// </summary>
    public void Init()
    {
        foreach (var kv in m_ModelVo.Store)
        {
            PushRewardConfigLO lo = PushRewardConfigLO.Get(kv.Key);
            IPushRewardParser parser = Singleton<PoolManager>.Instance.Impl(Type.GetType(lo.Parser)) as IPushRewardParser;
            parser.AddEventListener(PushRewardModelEventType.Update, PushEventUpdateHandler);
            parser.Init(kv.Value);
            m_ParserStore.Add(parser.Id, parser);
        }
    }
    
    private void PushEventUpdateHandler(IEventListener<PushRewardModelEventType> target, object args)
    {
        DispatchEvent(PushRewardModelEventType.Update, args);
    }

    /// <summary>
    /// Ids with no parser are silently ignored here, in WriteRewards and in Skip.
    /// </summary>
    public void ClickItemHandler(int id)
    {
        if (m_ParserStore.ContainsKey(id))
        {
            m_ParserStore[id].ClickHandler();
        }
    }

    public void WriteRewards(int id, float factor = 1)
    {
        if (m_ParserStore.ContainsKey(id))
        {
            m_ParserStore[id].WriteRewards(factor);
        }
    }

    public void Skip(int id)
    {
        if (m_ParserStore.ContainsKey(id))
        {
            m_ParserStore[id].Skip();
        }
    }

    public bool IsValid(int id)
    {
        if (!m_ParserStore.ContainsKey(id))
        {
            return false;
        }
        return m_ParserStore[id].IsValid;
    }

    public IPushRewardParser GetValidParser(int id)
    {
        if (m_ParserStore.ContainsKey(id))
        {
            return m_ParserStore[id];
        }
        return null;
    }

    /// <summary>
    /// Returns null, not an empty list, when no parser of this trigger type is valid, so callers
    /// must check for null.
    /// </summary>
    public List<int> GetValidParsers(PushRewardType type)
    {
        List<int> list = null;
        foreach (var item in m_ParserStore)
        {
            if (item.Value.Lo.TriggerType == type)
            {
                if (item.Value.IsValid)
                {
                    if (list == null)
                    {
                        list = new List<int>();
                    }
                    list.Add(item.Key);
                }                
            }
        }

        return list;
    }

    public override void SaveCacheData()
    {
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    public int LastDrawDailySupplyDay
    {
        get
        {
            return m_ModelVo.LastDrawDailySupplyDay;
        }
        set
        {
            m_ModelVo.LastDrawDailySupplyDay = value;
        }
    }

    /// <summary>
    /// True while the last drawn day is behind the user's PassDay. For example, a last draw on day
    /// 3 with PassDay 4 gives true, and setting LastDrawDailySupplyDay to 4 makes it false until
    /// PassDay moves on.
    /// </summary>
    public bool HasDailySupply()
    {
        return LastDrawDailySupplyDay < Model<UserModel, UserModelEventType>.Instance.PassDay;
    }
    
    /// <summary>
    /// Parsers go back to the pool before the store is cleared. Afterwards both InitModelCacheData
    /// and Init are needed before the model is used again.
    /// </summary>
    public override void ClearCacheData()
    {
        foreach (var item in m_ParserStore)
        {
            Singleton<PoolManager>.Instance.Recover(item.Value);
        }

        m_ParserStore.Clear();
        
        m_ModelVo = null;
        
        base.ClearCacheData();
    }
    #endregion
}

#region PushRewardModelVo
public class PushRewardModelVo
{
    public int LastDrawDailySupplyDay;
    public Dictionary<int, PushRewardVo> Store = new Dictionary<int, PushRewardVo>();
}

public class PushRewardVo
{
    public int Id;
    public float EndCoolTime;//冷却结束时间
}
#endregion
