/*
 * Shows a countdown of the time left today while no immigrants are listed. While shown, it is
 * registered with UpdateManager and rewrites the label only when the whole-second value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImmigrantCoolTimeSubPanel : SubPanel, IUpdate, IMonoHandler {
    private Text m_CoolTimeText;

    /// <summary>
    /// Starts at -1 so the first call writes the label unless the floored time is exactly -1.
    /// </summary>
    private int m_LogTime = -1;

    protected override void Init() {
        base.Init();
        m_CoolTimeText = opLogicBase.GetComponent<Text>("CountDownText");
    }

    public void OnUpdate(float deltaTime) {
        int newTime = Mathf.FloorToInt(Model<UserModel, UserModelEventType>.Instance.GetTodayLeftTime());
        if (m_LogTime.Equals(newTime)) {
            return;
        }

        m_LogTime = newTime;
        m_CoolTimeText.text = LaMgr.GetLa("ImmigrantPanel_LeftTimeLabel") + TimeUtils.ConvertSecondToHms(m_LogTime);
    }

    public override void Show() {
        base.Show();
        Singleton<UpdateManager>.Instance.AddHandler(this);
        // Runs once immediately so the label is filled before the first update tick.
        OnUpdate(0);
    }

    public override void Hide() {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        base.Hide();
    }
}
