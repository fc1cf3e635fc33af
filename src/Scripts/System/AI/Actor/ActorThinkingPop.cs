/*
 * Shows a pooled mood bubble above an actor. Init creates the prefab instance once and parents it
 * to the actor, then hides it. Show changes the icon and starts a timer that hides it after the
 * given duration. Each feeling has its own cooldown, kept in m_ThinkLogs. Setting Visible to false
 * hides the bubble and blocks Show. Recover resets the state but keeps the GameObject for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色头顶心情气泡
/// </summary>
public class ActorThinkingPop : IPoolInstance {
    private GameObject m_RootGo;
    private SpriteRenderer m_Icon;
    private Transform m_Parent;
    private Vector3 m_Offset;
    private bool m_Visible = true;
    private uint m_TimeId;

    // 各心情下次可弹出的时间
    private Dictionary<ActorFeelingType, float> m_ThinkLogs = new Dictionary<ActorFeelingType, float>();

    private const string ResName = "ActorThinkingPopGo";

    public void Init(Transform parent) {
        m_Parent = parent;
        // The prefab and icon are created only on first use; a reused instance is just reparented.
        if (m_RootGo == null) {
            Object res = Singleton<GameResMgr>.Instance.GetPrefab(ResName, PrefabSubFolderName.Actors);
            m_RootGo = Object.Instantiate(res) as GameObject;
        }
        if (m_Icon == null) {
            m_Icon = m_RootGo.transform.Find("ActorThinkingPop/Icon").GetComponent<SpriteRenderer>();
        }
        m_RootGo.transform.SetParent(m_Parent);
        // Applies the stored offset again to the root under its new parent.
        Offset = m_Offset;
        Hide();
    }

    public void Show(ActorFeelingType type, float duration, float cd = 0f) {
        if (type == ActorFeelingType.Null || !Visible) {
            return;
        }
        float now = Singleton<TimerHeap>.Instance.Timestamp;
        // Example: cd 5 at time 10 stores 15, which blocks that feeling while 15 is later than
        // now; other feelings are unaffected.
        if (m_ThinkLogs.ContainsKey(type) && m_ThinkLogs[type] > now) {
            return;
        }
        m_ThinkLogs[type] = now + cd;
        m_Icon.sprite = Model<RiskerModel, RiskerModelEvent>.Instance.GetFeelingPopSprite(type.ToString());
        m_RootGo.SetActive(true);

        // Any running hide timer is dropped, so the new bubble gets its full duration.
        ClearDelayTime();
        m_TimeId = Singleton<TimerHeap>.Instance.CallLater(duration, DelayTimeHandler);
    }

    public void Hide() {
        ClearDelayTime();
        if (m_RootGo != null) {
            m_RootGo.SetActive(false);
        }
    }

    public Dictionary<ActorFeelingType, float> ThinkLogs {
        get { return m_ThinkLogs; }
    }

    public Vector3 Offset {
        get { return m_Offset; }
        set {
            m_Offset = value;
            if (m_RootGo != null) {
                m_RootGo.transform.localPosition = m_Offset;
            }
        }
    }

    public bool Visible {
        get { return m_Visible; }
        set {
            m_Visible = value;
            if (!m_Visible) {
                Hide();
            }
        }
    }

    private void ClearDelayTime() {
        if (m_TimeId > 0) {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_TimeId);
            m_TimeId = 0;
        }
    }

    private void DelayTimeHandler() {
        m_TimeId = 0;
        // The timer has fired, so only the id is cleared.
        m_RootGo.SetActive(false);
    }

    public void Impl() {
    }

    public void Recover() {
        Hide();
        m_ThinkLogs.Clear();
        // Only the field is reset; the root's position is updated on the next Init.
        m_Offset = Vector3.zero;
        m_Visible = true;
        m_Parent = null;
    }
}
