/*
 * Keeps a registry of IModel instances and broadcasts cache init, save and clear calls to all of
 * them. Models join with AddModel and leave with DelModel; each broadcast walks the list in
 * registration order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 模型管理器
/// </summary>
public class ModelManager : Singleton<ModelManager>
{
    /// <summary>
    /// 模型列表
    /// </summary>
    private List<IModel> models = new List<IModel>();

    /// <summary>
    /// 模型注册
    /// </summary>
    public void AddModel(IModel model)
    {
        // Duplicate registrations are ignored, so each model receives each broadcast only once.
        if(!models.Contains(model))
        {
            models.Add(model);
        }
    }

    /// <summary>
    /// 移除模型注册
    /// </summary>
    /// <param name="model"></param>
    public void DelModel(IModel model)
    {
        if(models.Contains(model))
        {
            models.Remove(model);
        }
    }

    /// <summary>
    /// 初始化可缓存的数据
    /// </summary>
    public void InitModelCacheData()
    {
        // Models are called in the order they were added; an exception from one model stops the
        // loop, and later models are skipped.
        for(int i = 0;i < models.Count;i++)
        {
            models[i].InitModelCacheData();
        }
    }

    /// <summary>
    /// 保存所有缓存的数据
    /// </summary>
    public void SaveModelCacheData()
    {
        for(int i = 0; i < models.Count; i++)
        {
            models[i].SaveCacheData();
        }
    }

    /// <summary>
    /// 清除所有缓存的数据
    /// </summary>
    public void ClearModelCache()
    {
        for(int i = 0; i < models.Count; i++)
        {
            models[i].ClearCacheData();
        }
    }
}
