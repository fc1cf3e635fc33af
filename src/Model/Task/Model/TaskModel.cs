/*
 * Tracks quest progress. Each TaskConfigLO starts in a pending check list and moves to the
 * in-progress list once its parent is finished and its draw condition holds. It ends in the
 * persisted Finished list when its complete condition holds; at that point its rewards are written
 * and a pop-up is shown. Conditions are expression strings run by ExpressionManager.
 * UpdateTaskInfo re-examines pending tasks, and UpdateTaskProgressHandler re-checks in-progress
 * tasks whenever a subscribed model event fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Task;

/// <summary>
/// Version:1.0.0
/// Date:2019/09/22
/// </summary>
public class TaskModel : Model<TaskModel, TaskModelEvent>
{   
    /// <summary>
    /// The persisted part is only the ids of finished tasks.
    /// </summary>
    private TaskhModelVo m_ModelVo;
    
    /// <summary>
    /// Not saved. After a load, tasks are re-added here by UpdateTaskInfo if their draw condition
    /// still holds.
    /// </summary>
    private List<TaskVoData> m_ProgressStore = new List<TaskVoData>();//进行中的任务存储

    /// <summary>
    /// Null until InitModelCacheData seeds it with every configured task. A task moved into
    /// progress stays here until a later UpdateTaskInfo pass drops it through IsInProgress.
    /// </summary>
    private List<TaskConfigLO> m_CheckTaskStore;//待触发的任务队列
    
    #region inheritance
    public override string ModelName
    {
        get
        {
            return "TaskModel";
        }
    }
    
    /// <summary>
    /// Finished must be loaded before UpdateTaskInfo, so that completed tasks are dropped instead
    /// of rewarded again. The check list is only seeded when null, so it survives repeated calls
    /// until ClearCacheData.
    /// </summary>
    public override void InitModelCacheData()
    {
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<TaskhModelVo>(ModelName);
        
        if (m_ModelVo == null)
        {
            m_ModelVo = new TaskhModelVo();
            m_ModelVo.Finished = new List<int>();
        }

        if (m_CheckTaskStore == null)
        {
            m_CheckTaskStore = new List<TaskConfigLO>(TaskConfigLO.Dictionary.Values);
        }

        UpdateTaskInfo();
        
        InitEventListeners();
    }

    /// <summary>
    /// Each subscribed event only triggers a re-check of in-progress tasks. The handler ignores the
    /// event arguments.
    /// </summary>
    private void InitEventListeners()
    {
        Model<RiskerModel, RiskerModelEvent>.Instance.AddEventListener(RiskerModelEvent.ResidentAmountUpdate, UpdateTaskProgressHandler);
        Model<RiskerModel, RiskerModelEvent>.Instance.AddEventListener(RiskerModelEvent.AnyResidentUpdateHome, UpdateTaskProgressHandler);
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.AmountUpdate, UpdateTaskProgressHandler);
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.BuildUnlockUpdate, UpdateTaskProgressHandler);
        
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.AssignUpdate, UpdateTaskProgressHandler);
        Model<WildEnemyModel, WildEnemyModelEvent>.Instance.AddEventListener(WildEnemyModelEvent.Update, UpdateTaskProgressHandler);

        Model<WildEnemyModel, WildEnemyModelEvent>.Instance.AddEventListener(WildEnemyModelEvent.KillWaveUpdate, UpdateTaskProgressHandler);
        Model<ExploreModel, ExploreModelEventType>.Instance.AddEventListener(ExploreModelEventType.Complete, UpdateTaskProgressHandler);
        Model<VisitorModel, VisitorModelEventType>.Instance.AddEventListener(VisitorModelEventType.ExploreComplete, UpdateTaskProgressHandler);
    }
    
    private void RemoveEventListeners()
    {
        Model<RiskerModel, RiskerModelEvent>.Instance.RemoveEventListener(RiskerModelEvent.ResidentAmountUpdate, UpdateTaskProgressHandler);
        Model<RiskerModel, RiskerModelEvent>.Instance.RemoveEventListener(RiskerModelEvent.AnyResidentUpdateHome, UpdateTaskProgressHandler);
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.AmountUpdate, UpdateTaskProgressHandler);
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.BuildUnlockUpdate, UpdateTaskProgressHandler);
        
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.AssignUpdate, UpdateTaskProgressHandler);
        Model<WildEnemyModel, WildEnemyModelEvent>.Instance.RemoveEventListener(WildEnemyModelEvent.Update, UpdateTaskProgressHandler);

        Model<ExploreModel, ExploreModelEventType>.Instance.RemoveEventListener(ExploreModelEventType.Complete, UpdateTaskProgressHandler);
        Model<VisitorModel, VisitorModelEventType>.Instance.RemoveEventListener(VisitorModelEventType.ExploreComplete, UpdateTaskProgressHandler);
    }
    #endregion

    #region private handler
   
    #region update task data
    /// <summary>
    /// Walks the pending list backwards so RemoveAt keeps the remaining indices valid. Finished or
    /// in-progress tasks are dropped. Tasks with an unfinished parent or a failing draw condition
    /// wait for a later pass. The rest either complete at once or join m_ProgressStore. A
    /// completion can unlock child tasks, so the method recurses after any completion and carries
    /// hasNewTask into that pass.
    /// </summary>
    private void UpdateTaskInfo(bool hasNewTask = false)
    {
        if (m_CheckTaskStore.Count > 0)
        {
            bool isUpdate = false;
            for (int i = m_CheckTaskStore.Count - 1; i >= 0; i--)
            {
                TaskConfigLO lo = m_CheckTaskStore[i];
                if (IsFinished(lo.id))
                {
                    m_CheckTaskStore.RemoveAt(i);
                    continue;
                }

                if (IsInProgress(lo.id))
                {
                    m_CheckTaskStore.RemoveAt(i);
                    continue;
                }

                // A Parent of 0 or below means no prerequisite.
                if (lo.Parent > 0)
                {
                    if (!IsFinished(lo.Parent))
                    {
                        continue;
                    }
                }

                if (!CheckCondition(lo.DrawCondition))
                {
                    continue;
                }

                if (CheckCondition(lo.CompleteCondition))
                {
                    WriteTaskRewards(lo);
                    // The Contains check keeps Finished and the completion record free of
                    // duplicate ids.
                    if (!m_ModelVo.Finished.Contains(lo.id))
                    {
                        m_ModelVo.Finished.Add(lo.id);
                        Model<NetRecordModel, NetRecordModelEventType>.Instance.RecordTaskComplete(lo.id);
                    }
                    m_CheckTaskStore.RemoveAt(i);
                    isUpdate = true;
                }
                else
                {
                    // The entry is not removed from the pending list here; the next pass removes
                    // it through IsInProgress.
                    TaskVoData taskData = new TaskVoData();
                    taskData.Id = lo.id;
                    taskData.Lo = lo;
                    m_ProgressStore.Add(taskData);
                    hasNewTask = true;
                }
            }

            if (isUpdate)
            {
                UpdateTaskInfo(hasNewTask);
                DispatchEvent(TaskModelEvent.Update);
            }
            else
            {
                if (hasNewTask)
                {
                    DispatchEvent(TaskModelEvent.TaskDraw);
                    DispatchEvent(TaskModelEvent.Update);
                }
            }
        }
        else if (m_ProgressStore.Count == 0)
        {
            RemoveEventListeners();
        }
    }
    
    /// <summary>
    /// Re-checks only in-progress tasks, backwards so RemoveAt is safe. After any completion it
    /// runs UpdateTaskInfo, because finishing a task can satisfy a child's Parent, then raises
    /// TaskComplete and Update.
    /// </summary>
    private void UpdateTaskProgressHandler(object target, object args = null)
    {
        if (m_ProgressStore.Count > 0)
        {
            bool hasComplete = false;
            for (int i = m_ProgressStore.Count - 1; i >= 0; i--)
            {
                TaskVoData taskData = m_ProgressStore[i];
                if (CheckCondition(taskData.Lo.CompleteCondition))
                {
                    hasComplete = true;
                    WriteTaskRewards(taskData.Lo);
                    m_ProgressStore.RemoveAt(i);
                    if (!m_ModelVo.Finished.Contains(taskData.Id))
                    {
                        m_ModelVo.Finished.Add(taskData.Id);
                        Model<NetRecordModel, NetRecordModelEventType>.Instance.RecordTaskComplete(taskData.Lo.id);
                    }
                }
            }

            if (hasComplete)
            {
                UpdateTaskInfo();
                DispatchEvent(TaskModelEvent.TaskComplete);
                DispatchEvent(TaskModelEvent.Update);
            }
        }
    }

    /// <summary>
    /// A null or empty condition counts as met. Otherwise the expression result is unboxed to bool,
    /// which throws unless it returns a bool.
    /// </summary>
    private bool CheckCondition(string condition)
    {
        if (string.IsNullOrEmpty(condition))
        {
            return true;
        }
        
        return (bool)Singleton<ExpressionManager>.Instance.Run(condition);
    }
    #endregion

    /// <summary>
    /// Does nothing when the task has no rewards. The pop-up fills %name% with the bracketed task
    /// name in green and %reward% with the rewards joined by commas. The rewards are written only
    /// after the pop-up is shown.
    /// </summary>
    private void WriteTaskRewards(TaskConfigLO lo)
    {
        if (lo.Rewards != null)
        {
            if (lo.Rewards.Count > 0)
            {
                RewardList rewardList = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(lo.Rewards);
                if (rewardList != null)
                {
                    string str = LaMgr.GetLa("Task_Pop_CompleteDesc");
                    string questStr = ColorUtils.SetTextColor("[" + lo.Name + "]", QualityUtils.GetColor(QualityType.Green));
                    str = StringUtils.ReplaceStr(str,"%name%", questStr) + "\n";
                    str = StringUtils.ReplaceStr(str, "%reward%", rewardList.GetDesc(","));
                    
                    Singleton<PopMgr>.Instance.Show(str);

                    rewardList.WriteIn();
                }
            }
        }
    }
    #endregion

    public TaskVoData GetAnyProgressTask()
    {
        if (m_ProgressStore.Count > 0)
        {
            return m_ProgressStore[0];
        }
        else
        {
            return null;
        }
    }

    public bool HasAnyProgressTask()
    {
        return m_ProgressStore.Count > 0;
    }

    public bool IsFinished(int id)
    {
        return m_ModelVo.Finished.Contains(id);
    }

    public bool IsInProgress(int id)
    {
        if (m_ProgressStore.Count > 0)
        {
            int length = m_ProgressStore.Count;
            for (int i = 0; i < length; i++)
            {
                if (id == m_ProgressStore[i].Id)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override void SaveCacheData()
    {
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }
    
    /// <summary>
    /// Listeners are removed first, so no event reaches the handler while the stores are reset.
    /// m_CheckTaskStore is set to null so the next InitModelCacheData reseeds it from config.
    /// </summary>
    public override void ClearCacheData()
    {
        RemoveEventListeners();
        
        m_ModelVo = null;
        m_ProgressStore.Clear();
        m_CheckTaskStore = null;
        
        base.ClearCacheData();
    }
}

#region TaskModelData
public class TaskhModelVo
{
    public List<int> Finished;
}

public class TaskVoData
{
    public int Id;
    public TaskConfigLO Lo;
}
#endregion
