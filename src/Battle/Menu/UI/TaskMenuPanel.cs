/*
 * Shows one objective in a small box. If TaskModel has a task in progress, that task is shown.
 * Otherwise the game mode's pass-the-days goal is shown, and once that goal is met the box shows
 * dashes and then closes after a delay. Refresh picks the case on Open and on each TaskModel
 * update. Only the day-goal case keeps a DateDayUpdate listener on UserModel, so the day text
 * stays current.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskMenuPanel : Panel
{
    private Text m_NameText;
    private Text m_DescText;
    private RectTransform m_RootTransform;


    public override void Init(System.Type uiType)
    {
        base.Init(uiType);

        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_DescText = opLogicBase.GetComponent<Text>("DescText");
        m_RootTransform = opLogicBase.GetComponent<RectTransform>("BackgroundImage");
    }


    public override void Open(object[] args = null)
    {
        base.Open(args);
        Refresh();
    }

    private void Refresh()
    {
        // A task takes priority, so the day listener is removed before the task is shown.
        TaskVoData task= Model<TaskModel, TaskModelEvent>.Instance.GetAnyProgressTask();
        if (task!=null)
        {
            Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateDayUpdate, DayPassHandler);
            m_NameText.text = task.Lo.Name;
            m_DescText.text = task.Lo.Desc;

            UpdateSize();
        }
        else
        {
            if (Model<UserModel, UserModelEventType>.Instance.PassDay < Model<UserModel, UserModelEventType>.Instance.GameModeLo.PassCondition)
            {
                // The listener is registered before DayPassHandler is called, so later day changes
                // keep the text current.
                Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.DateDayUpdate, DayPassHandler);
                DayPassHandler();
            }
            else
            {
                m_NameText.text = "-";
                m_DescText.text = "-";
                Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateDayUpdate, DayPassHandler);
                // When the pass condition is met and no task remains, dashes are shown and the
                // panel closes after a delay of 0.5.
                Singleton<TimerHeap>.Instance.CallLaterForce(0.5f, DelayToCloseThis);
            }

        }
    }


    private void DayPassHandler(IEventListener<UserModelEventType> target = null, object args = null)
    {
        // Once PassDay reaches PassCondition, this leaves the text unchanged; only Refresh
        // switches it to dashes. Example: a PassCondition of 30 puts 30 in place of %day% and the
        // mode name in brackets in place of %modename%.
        if (Model<UserModel, UserModelEventType>.Instance.PassDay < Model<UserModel, UserModelEventType>.Instance.GameModeLo.PassCondition)
        {
            m_NameText.text = LaMgr.GetLa("Task_PassGame_Title");

            string pdesc = LaMgr.GetLa("Task_PassGame_Desc"); 
            pdesc = StringUtils.ReplaceStr(pdesc, "%modename%", "["+ Model<UserModel, UserModelEventType>.Instance.GameModeLo.Name+"]");
            pdesc = StringUtils.ReplaceStr(pdesc, "%day%",(Model<UserModel, UserModelEventType>.Instance.GameModeLo.PassCondition).ToString());
            m_DescText.text = pdesc;

            UpdateSize();
        }
    }

    private void UpdateSize()
    {
        // The width is fixed at 300. The height is 50, plus the size of the name text's bottom
        // offset, plus 24. For example, an offsetMin.y of -40 gives a height of 114.
        m_RootTransform.sizeDelta = new Vector2(300, 50 + Mathf.Abs(m_NameText.rectTransform.offsetMin.y) + 24);
    }


    private void UpdateHandler(IEventListener<TaskModelEvent> target, object args=null)
    {
        Refresh();
    }


    protected override void AddEvent()
    {
        base.AddEvent();
        Model<TaskModel, TaskModelEvent>.Instance.AddEventListener(TaskModelEvent.Update,UpdateHandler);
    }

    protected override void RemoveEvent()
    {
        Model<TaskModel, TaskModelEvent>.Instance.RemoveEventListener(TaskModelEvent.Update, UpdateHandler);
        // Also removes the day listener, which Refresh may have added.
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateDayUpdate, DayPassHandler);
        base.RemoveEvent();
    }

    private void DelayToCloseThis()
    {
        Singleton<UIManager>.Instance.Close(this.GetType(), false);
    }
}
