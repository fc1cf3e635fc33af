/*
 * Hands out increasing long ids per name and persists the counters through the user cache. GetId
 * creates a counter at 0 for an unseen name and increments it before returning. So the first id
 * for a name is 1, the next is 2, and so on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Version:1.0.0
/// Date:2019/09/10
/// </summary>
public class SystemModel : Model<SystemModel, BaseModelEvent>
{
    private SystemModelVo m_ModelVo = new SystemModelVo();
    
    #region inheritance
    public override string ModelName
    {
        get
        {
            return "SystemModel";
        }
    }

    public override void InitModelCacheData()
    {
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<SystemModelVo>(ModelName);
        
        if (m_ModelVo == null)
        {
            m_ModelVo = new SystemModelVo();
            m_ModelVo.IdStore = new Dictionary<string, SystemIdVo>();
        }
    }
    #endregion

    /// <summary>
    /// Counters only survive a reload if SaveCacheData runs after GetId. After ClearCacheData,
    /// InitModelCacheData must run before GetId is called again.
    /// </summary>
    public long GetId(string modelName)
    {
        if (!m_ModelVo.IdStore.ContainsKey(modelName))
        {
            SystemIdVo idVo = new SystemIdVo();
            idVo.Id = modelName;
            idVo.MaxId = 0;
            
            m_ModelVo.IdStore.Add(modelName, idVo);
        }

        SystemIdVo vo = m_ModelVo.IdStore[modelName];
        vo.MaxId++;

        return vo.MaxId;
    }

    public override void SaveCacheData()
    {
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    public override void ClearCacheData()
    {
        m_ModelVo = null;
        
        base.ClearCacheData();
    }
}
