/*
 * Shows a short text bubble on a pooled actor and hides it again after a timer. Init must run
 * first: it builds the bubble object once from the prefab, finds its TextMeshPro child and parents
 * it under the given transform. Chat shows text only while Visible is true and no bubble is
 * already up, and it keeps a cooldown for each text. The TimerHeap callback hides the bubble and
 * clears m_TimeId so the next Chat can show. Recover stops the timer and clears state but keeps
 * the instantiated object for reuse.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ActorChatPop : IPoolInstance {
    private GameObject m_RootGo;

    private TextMeshPro m_Text;

    private Transform m_Parent;

    private Vector3 m_Offset;

    private bool m_Visible;

    private uint m_TimeId;
    
    /// <summary>
    /// Maps each shown text to the TimerHeap timestamp before which that same text is ignored; e.g.
    /// a text shown at 10 with cd 5 stores 15, and a cd of 0 lets it show again at once.
    /// </summary>
    private Dictionary<string, float> m_ChatLogs = new Dictionary<string, float>();
    
    private const string ResName = "ActorChatPopGo";
        
    /// 泡泡冒出后延迟多少秒关闭
    private const int PlayTime = 2;
        
    public void Init(Transform parent) {
        m_Parent = parent;
        if (m_RootGo == null) {
            Object res = Singleton<GameResMgr>.Instance.GetPrefab(ResName, PrefabSubFolderName.Actors);
            m_RootGo = Object.Instantiate(res) as GameObject;
        }
        if (m_Text == null) {
            m_Text = m_RootGo.transform.Find("ActorChatPop/Text").GetComponent<TextMeshPro>();
        }
        m_RootGo.transform.SetParent(m_Parent);
        Offset = m_Offset;
        // Reapplies the stored visibility to the new object; when it is false this hides the root
        // and stops any pending timer.
        Visible = Visible;
    }

    public void Chat(string info, float cd = 0f) {
        if (info == null) {
            return;
        }
        if (!Visible) {
            return;
        }
        if (m_TimeId > 0) {
            return;
        }
        if (!m_ChatLogs.ContainsKey(info)) {
            m_ChatLogs.Add(info, 0);
        }
        if (m_ChatLogs[info] > Singleton<TimerHeap>.Instance.Timestamp) {
            return;
        }
        m_ChatLogs[info] = Singleton<TimerHeap>.Instance.Timestamp + cd;
        m_Text.text = info;
        m_RootGo.SetActive(true);

        ClearDelayTime();
        m_TimeId = Singleton<TimerHeap>.Instance.CallLater(PlayTime, DelayTimeHandler);
    }

    public void Hide() {
        m_RootGo.SetActive(false);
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
                ClearDelayTime();
                m_RootGo.SetActive(m_Visible);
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
        m_RootGo.SetActive(false);
        m_Text.text = "";
        m_TimeId = 0;
    }

    public void Impl() {
       
    }

    public void Recover() {
        ClearDelayTime();
        if (m_RootGo != null) {
            m_RootGo.SetActive(false);
        }
        m_ChatLogs.Clear();
        m_Offset = Vector3.zero;
        m_Visible = false;
        m_Parent = null;
    }
}
