/*
 * Decides which guide step the tutorial overlay should show and records which story talks are
 * finished. Initialisation loads the cached store and, unless the user skips guides, subscribes to
 * task updates. While any task is in progress it also listens to UI, camera, input, explore and
 * build events, and each of them re-runs UpdateHandler. UpdateHandler walks the guide config chain
 * for the in-progress task, stores the chosen step in m_CurLo, and raises Update when the step
 * changes or a forced refresh asks for it. UpdateAtNextFrame defers that work through a timer
 * whose id is kept so only one deferred call is pending.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuideModel : Model<GuideModel, GuideModelEventType>
{
    /// <summary>
    /// Persisted state; a fresh store starts with both lists empty.
    /// </summary>
    private GuideModelVo m_ModelVo;
    private List<Task.GuideConfigLO> m_OtherGuildList;
    /// <summary>
    /// Step found by the last UpdateHandler run, or null when none applies; compared by reference
    /// to decide whether to raise Update.
    /// </summary>
    private Task.GuideConfigLO m_CurLo;
    /// <summary>
    /// Guards InitEventListeners and ClearEventListeners so the care-event handlers are added at
    /// most once and removed only when added.
    /// </summary>
    private bool m_HasEventListener;
    /// <summary>
    /// Id of the pending deferred update; 0 means none is scheduled.
    /// </summary>
    private uint m_LaterTimerId;

    public override string ModelName { get { return "GuideModel"; } }

    public override void InitModelCacheData()
    {
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<GuideModelVo>(ModelName, null);
        if (m_ModelVo == null)
        {
            m_ModelVo = new GuideModelVo();
            m_ModelVo.FinishedStoryStore = new List<int>();
            m_ModelVo.FinishedOtherGuideStore = new List<string>();
        }
        // Called with no target, the handler reads IsSkipGuide itself, so this one call sets up or
        // drops the subscriptions for the loaded user.
        SetSkipGuideUpdateHandler();
    }

    private void ClearLaterTimer()
    {
        if (m_LaterTimerId > 0U)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_LaterTimerId);
            m_LaterTimerId = 0;
        }
    }

    public void UpdateAtNextFrame()
    {
        if (Model<UserModel, UserModelEventType>.Instance.IsSkipGuide) return;

        // Cancelling first makes repeated calls within the 0.05 s window collapse into one update,
        // run with isForce true so Update is raised even when the step is unchanged.
        ClearLaterTimer();

        m_LaterTimerId = Singleton<TimerHeap>.Instance.CallLaterForce<bool>(0.05f, UpdateHandler, true);
    }

    public void UpdateHandler(bool isForce = false)
    {
        if (Model<UserModel, UserModelEventType>.Instance.IsSkipGuide) return;
        if (Singleton<UIManager>.Instance.IsOpen(typeof(SceneLoadingPanel))) return;//解决 换场景 UI未关闭 已经造成 引导层级置顶问题

        // When this runs from the timer, that timer has fired, so its id is dropped and
        // ClearLaterTimer will not try to remove it.
        m_LaterTimerId = 0U;

        TaskVoData taskVo = Model<TaskModel, TaskModelEvent>.Instance.GetAnyProgressTask();
        if (taskVo != null)
        {
            // Guide configs are keyed by the task id as a string; a config flagged IsOther is kept
            // as found, without checking its conditions.
            Task.GuideConfigLO lo = Task.GuideConfigLO.Get(taskVo.Id.ToString());
            if (lo != null && !lo.IsOther)
            {
                // Walks the Next chain. A step whose end condition holds is passed over, the first
                // step that has not ended but whose trigger holds is chosen, and a step with
                // neither ends the walk with null. Example: A has ended, B has not ended but
                // triggers, so m_CurLo becomes B; if B did not trigger, it becomes null even if a
                // later step could.
                while (lo != null)
                {
                    if (CheckCondition(lo.EndCondition, lo.id, "End"))
                    {
                        if (lo.Next != null) lo = Task.GuideConfigLO.Get(lo.Next);
                        else lo = null;
                    }
                    else
                    {
                        if (CheckCondition(lo.TriggerCondition, lo.id, "Trigger")) break;
                        else lo = null;
                    }
                }
            }

            if (m_CurLo == lo && !isForce) return;

            m_CurLo = lo;

            DispatchEvent(GuideModelEventType.Update);
        }
        else
        {
            // With no task in progress the step is cleared, and Update is raised only on the
            // change from a step to none.
            if (m_CurLo != null)
            {
                m_CurLo = null;

                DispatchEvent(GuideModelEventType.Update);
            }
        }
    }

    private bool CheckCondition(string condition, string id, string flag)
    {
        // A null or empty condition counts as met, so a step with no end condition is always
        // passed over and a step with no trigger condition always qualifies.
        if (string.IsNullOrEmpty(condition))
        {
            return true;
        }

        Singleton<LogMgr>.Instance.Log("id:", id, "  flag:", flag, "  检查条件：", condition);
        // The expression result is unboxed straight to bool, so a condition that evaluates to
        // anything other than a boolean throws here.
        bool result = (bool)Singleton<ExpressionManager>.Instance.Run(condition);
        Singleton<LogMgr>.Instance.Log("id:", id, "  flag:", flag, "  检查条件：", condition, "  结果:", result);

        return result;
    }

    public GameObject GetElmFromCondition(string condition)
    {
        // Results that are not GameObjects also come back as null through the as cast.
        object vResult = Singleton<ExpressionManager>.Instance.Run(condition);
        if (vResult !=null)
        {
            return vResult as  GameObject ;
        }
        return null ;
    }

    private void InitEventListeners()
    {
        if (m_HasEventListener) return;

        m_HasEventListener = true;

        Singleton<UIManager>.Instance.AddEventListener(UIEventType.Open, CareEventUpdateHandler);
        Singleton<UIManager>.Instance.AddEventListener(UIEventType.Close, CareEventUpdateHandler);
        // Animation updates use the forcing handler, so Update is raised on every animation tick
        // even when the step is unchanged; the other events raise it only on a change.
        Singleton<UIManager>.Instance.AddEventListener(UIEventType.AnimationUpdate, CareEventForceUpdateHandler);
        Singleton<CameraManager>.Instance.AddEventListener(CameraEventType.TransitionComplete, CareEventUpdateHandler);
        Singleton<CameraManager>.Instance.AddEventListener(CameraEventType.TransitionStart, CareEventUpdateHandler);
        Singleton<InputManager>.Instance.AddEventListener(InputEventType.Update, CareEventUpdateHandler);

        Model<ExploreModel, ExploreModelEventType>.Instance.AddEventListener(ExploreModelEventType.Start, CareEventUpdateHandler);
        Model<ExploreModel, ExploreModelEventType>.Instance.AddEventListener(ExploreModelEventType.Complete, CareEventUpdateHandler);

        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.BuildUnlockUpdate, CareEventUpdateHandler);
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.ProduceUnlockUpdate, CareEventUpdateHandler);
    }

    private void ClearEventListeners()
    {
        if (!m_HasEventListener) return;

        m_HasEventListener = false;

        Singleton<UIManager>.Instance.RemoveEventListener(UIEventType.Open, CareEventUpdateHandler);
        Singleton<UIManager>.Instance.RemoveEventListener(UIEventType.Close, CareEventUpdateHandler);
        Singleton<UIManager>.Instance.RemoveEventListener(UIEventType.AnimationUpdate, CareEventForceUpdateHandler);
        Singleton<CameraManager>.Instance.RemoveEventListener(CameraEventType.TransitionComplete, CareEventUpdateHandler);
        Singleton<CameraManager>.Instance.RemoveEventListener(CameraEventType.TransitionStart, CareEventUpdateHandler);
        Singleton<InputManager>.Instance.RemoveEventListener(InputEventType.Update, CareEventUpdateHandler);
        Model<ExploreModel, ExploreModelEventType>.Instance.RemoveEventListener(ExploreModelEventType.Start, CareEventUpdateHandler);
        Model<ExploreModel, ExploreModelEventType>.Instance.RemoveEventListener(ExploreModelEventType.Complete, CareEventUpdateHandler);

        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.BuildUnlockUpdate, CareEventUpdateHandler);
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.ProduceUnlockUpdate, CareEventUpdateHandler);
    }

    private void TaskUpdateHandler(IEventListener<TaskModelEvent> target, object args = null)
    {
        if (Model<TaskModel, TaskModelEvent>.Instance.HasAnyProgressTask())
        {
            // Listeners and the guide panel exist only while some task is in progress; the panel
            // opens on the Guide layer unless it is already open.
            InitEventListeners();

            if (!Singleton<UIManager>.Instance.IsOpen(typeof(GuidePanel))) Singleton<UIManager>.Instance.Open(typeof(GuidePanel), LayerType.Guide);
        }
        else
        {
            ClearEventListeners();

            if (Singleton<UIManager>.Instance.IsOpen(typeof(GuidePanel))) Singleton<UIManager>.Instance.Close(typeof(GuidePanel), false);
        }

        // Runs in both branches; with no task in progress this clears m_CurLo.
        UpdateHandler();
    }

    private void SetSkipGuideUpdateHandler(IEventListener<UserModelEventType> target = null, object args = null)
    {
        // Subscribing to SetSkipGuide lets this handler run again when the skip flag changes. The
        // else branch drops both subscriptions and the care-event listeners and closes the panel.
        if (!Model<UserModel, UserModelEventType>.Instance.IsSkipGuide)
        {
            Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.SetSkipGuide, SetSkipGuideUpdateHandler);
            Model<TaskModel, TaskModelEvent>.Instance.AddEventListener(TaskModelEvent.Update, TaskUpdateHandler);
            TaskUpdateHandler(null);
        }
        else
        {
            Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.SetSkipGuide, SetSkipGuideUpdateHandler);
            Model<TaskModel, TaskModelEvent>.Instance.RemoveEventListener(TaskModelEvent.Update, TaskUpdateHandler);
            ClearEventListeners();
            if (Singleton<UIManager>.Instance.IsOpen(typeof(GuidePanel))) Singleton<UIManager>.Instance.Close(typeof(GuidePanel), true);
        }
    }

    private void CareEventUpdateHandler(object target, object args = null)
    {
        UpdateHandler();
    }

    private void CareEventForceUpdateHandler(object target, object args = null)
    {
        UpdateHandler(true);
    }

    public bool IsStoryFinished(int id)
    {
        Task.StoryTalksLO tmpLo = Task.StoryTalksLO.Get(id);
        // Follows the story's Next chain, which ends at a value of 0 or less, and reports finished
        // only if every talk on it is recorded. Example: chain 10 → 11 with only 10 stored returns
        // false at 11. An id with no config returns true.
        while (tmpLo != null)
        {
            if (!m_ModelVo.FinishedStoryStore.Contains(tmpLo.id))
            {
                return false;
            }
            else if (tmpLo.Next > 0)
            {
                tmpLo = Task.StoryTalksLO.Get(tmpLo.Next);
            }
            else
            {
                tmpLo = null;
            }
        }

        return true;
    }

    public void SetStoryFinished(int id)
    {
        // Duplicates are ignored; a new id re-runs UpdateHandler so the current step is recomputed
        // right away.
        if (!m_ModelVo.FinishedStoryStore.Contains(id))
        {
            m_ModelVo.FinishedStoryStore.Add(id);
            UpdateHandler();
        }
    }

    public Task.GuideConfigLO CurLo { get { return m_CurLo; } }

    public override void SaveCacheData()
    {
        // Saves under the same model-name key that InitModelCacheData reads.
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    public override void ClearCacheData()
    {
        // With m_ModelVo null, the story methods cannot be used until InitModelCacheData runs
        // again.
        m_CurLo = null;
        m_ModelVo = null;

        ClearLaterTimer();
        ClearEventListeners();

        base.ClearCacheData();
    }
}

/// <summary>
/// Serialized state: story talk ids recorded by SetStoryFinished, plus a string list that this
/// model only creates.
/// </summary>
public class GuideModelVo
{
    public List<int> FinishedStoryStore;
    public List<string> FinishedOtherGuideStore;
}
