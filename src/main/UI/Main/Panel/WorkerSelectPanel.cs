/*
 * Lets the player pick workers for a building from a scroll list and returns their ids through a
 * callback. Open reads a WorkerSelectArgs from args[0], fills the list with valid workers and
 * marks those whose ids are in its SelectedList. Clicks toggle rows under a limit and a home rule,
 * keeping m_SelectedList in step with each row's IsSelect flag. The confirm button passes the
 * chosen ids to the callback and closes the panel, and Close clears the args and the building
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class WorkerSelectPanel : Panel
{
    public override void Init(System.Type uiType)
    {
        base.Init(uiType);

        m_EmptyDescText = opLogicBase.GetComponent<Text>("DescText");

        m_SureBtn = opLogicBase.GetComponent<GameButton>("SureBtn");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");

        var scrollView = opLogicBase.GetComponent<ScrollRect>("ScrollView");
        var templete = opLogicBase.GetGameObject("ActorInfo");
        // The template row is handed to the scroll view for building rows and is hidden itself.
        templete.SetActive(false);
        m_ScrollView = new ScrollView<WorkerSelectSubPanel>();
        m_ScrollView.Init(scrollView, templete);
        m_ScrollView.AddClickHandler(ActorItemClickHandler);
    }

    public override void Open(object[] args = null)
    {
        // args must be non-null with a WorkerSelectArgs first element; a null array throws here.
        m_Args = (WorkerSelectArgs)args[0];
        m_Proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Args.BuildId);

        // Both lists are cleared so a reopened panel starts from the new args rather than earlier
        // selections.
        m_SelectedList.Clear();
        m_ScrollView.Clear();

        var workerList = ActorProUtils.GetValidWorkerList();
        if (workerList != null && workerList.Count > 0)
        {
            for (int i = 0, count = workerList.Count; i < count; i++)
            {
                var subPanel = m_ScrollView.AddElm(workerList[i], m_Args.StateDescFunc);
                if (m_Args.SelectedList.Contains(subPanel.Vo.Id))
                {
                    subPanel.IsSelect = true;
                    m_SelectedList.Add(subPanel);
                }
            }
            m_EmptyDescText.gameObject.SetActive(false);
        }
        else
        {
            m_EmptyDescText.gameObject.SetActive(true);
        }
        base.Open(args);

        Model<GuideModel, GuideModelEventType>.Instance.UpdateAtNextFrame();
    }

    private void ActorItemClickHandler(WorkerSelectSubPanel item)
    {
        if (m_SelectedList.Contains(item))
        {
            m_SelectedList.Remove(item);
            item.IsSelect = false;
        }
        else
        {
            // Outside a Home building, a worker whose Home is zero or less cannot be selected, and
            // a popup names the worker instead.
            if(m_Proxy.Lo.Type != BuildType.Home && item.Vo.Home <= 0)
            {
                string text = LaMgr.GetLa("Worker_Pop_ResidentNeedHome");
                text = StringUtils.ReplaceStr(text, "%name%", ColorUtils.SetTextColor(item.Vo.Name, QualityUtils.GetColor(QualityType.Green)));
                PopMgr.Instance.Show(text);
                return;
            }

            if (m_SelectedList.Count < m_Args.Limit)
            {
                m_SelectedList.Add(item);
                item.IsSelect = true;
            }
            else
            {
                // With a limit of one, the new click replaces the earlier choice; with a larger
                // limit, such as 3 with 3 chosen, a popup shows the limit and nothing changes.
                if (m_Args.Limit == 1)
                {
                    if (m_SelectedList.Count > 0)
                    {
                        m_SelectedList[0].IsSelect = false;
                        item.IsSelect = true;
                        m_SelectedList.RemoveAt(0);
                        m_SelectedList.Add(item);
                    }
                }
                else
                {
                    string text = LaMgr.GetLa("Worker_Pop_SelectLimit");
                    text = StringUtils.ReplaceStr(text, "%value%", ColorUtils.SetTextColor(m_Args.Limit.ToString(), QualityUtils.GetColor(QualityType.Green)));
                    PopMgr.Instance.Show(text);
                }
            }
        }

        // Runs after every click, including deselection, but not after the home-rule refusal,
        // which returns early.
        Model<GuideModel, GuideModelEventType>.Instance.UpdateHandler(false);
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        // Listening for build removal lets the panel react when the building it was opened for
        // disappears.
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_SureBtn.gameObject, "Click_MapDown").onClick = SureClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_SureBtn.gameObject, "Click_MapDown").onClick = null;
    }

    private void BuildRemoveHandler(IEventListener<BuildModelEventType> target, object args = null)
    {
        // The check uses BuildId from the current args, so BuildInfoPanel is closed only when that
        // building is gone.
        if (!Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_Args.BuildId))
        {
            UIManager.Instance.Close(typeof(BuildInfoPanel));
        }
    }

    private void CloseClickHandler(PointerEventData eData)
    {
        UIManager.Instance.Close(typeof(WorkerSelectPanel));
    }

    private void SureClickHandler(PointerEventData eData)
    {
        if (!m_SureBtn.enabled) return;

        if (m_Args.Callback != null)
        {
            // The callback receives null, not an empty list, when nothing is selected.
            List<long> selectedWorkerList = null;
            if (m_SelectedList.Count > 0)
            {
                selectedWorkerList = new List<long>();
                for (int i = 0, count = m_SelectedList.Count; i < count; i++)
                {
                    var worker = m_SelectedList[i];
                    selectedWorkerList.Add(worker.Vo.Id);
                }
            }
            m_Args.Callback.Invoke(selectedWorkerList);
        }

        UIManager.Instance.Close(typeof(WorkerSelectPanel));
    }

    //下面这个是面板被关闭时调用的方法
    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);

        // m_Args and m_Proxy stay null until the next Open.
        m_Proxy = null;
        m_Args = null;
    }

    public bool IsSelectAnyWorker()
    {
        return m_SelectedList.Count > 0;
    }

    /// <summary>
    /// Returns the display object of the first unselected row in list order, or null if the list is
    /// empty or every row is selected.
    /// </summary>
    public GameObject GetAnyUnSelectWorker()
    {
        if (m_ScrollView != null && m_ScrollView.Count > 0)
        {
            for (int i = 0, count = m_ScrollView.Count; i < count; i++)
            {
                var subPanel = m_ScrollView.GetElm(i);
                if (!subPanel.IsSelect)
                    return subPanel.DisplayObject;
            }
        }
        return null;
    }

    public override bool IsPauseTime { get { return true; } }

    private WorkerSelectArgs m_Args;
    private BuildProxy m_Proxy;

    private GameButton m_SureBtn;
    private GameObject m_CloseBtn;
    private GameObject m_CloseBg;
    private Text m_EmptyDescText;

    private ScrollView<WorkerSelectSubPanel> m_ScrollView;
    private List<WorkerSelectSubPanel> m_SelectedList = new List<WorkerSelectSubPanel>();
}
