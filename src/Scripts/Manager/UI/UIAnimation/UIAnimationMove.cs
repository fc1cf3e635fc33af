/*
 * Slides this RectTransform between a start and an end position with one DOTween local-move tween
 * at a time. Start computes both positions once, from the current position plus the two offsets.
 * Awake caches the RectTransform and registers with UIManager under PanelName. Start then marks
 * the component initialized and replays any earlier DoOpen. Each open or close first kills the
 * previous tween. When the new tween finishes, the stored callback is cleared and invoked once.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class UIAnimationMove : MonoBehaviour, IUIAnimation
{
    public Vector2 FromPositionOffset = Vector2.zero;

    public Vector2 ToPositionOffset = Vector2.zero;

    public Ease OpenEase = Ease.OutCirc;
    public float OpenDelay = 0;
    public float OpenDuration = 0.3f;

    public Ease CloseEase = Ease.InCirc;
    public float CloseDelay = 0;
    public float CloseDuration = 0.2f;

    public bool PlayOpenAnimation = true;
    public bool PlayCloseAnimation = true;

    private Vector2 m_FromPosition = Vector2.zero;
    private Vector2 m_ToPosition = Vector2.zero;

    private Tweener m_Tweener;

    public string PanelName;

    private bool m_IsInit;

    private RectTransform m_RectTransform;

    private Action m_Callback;



    void Awake()
    {
        m_RectTransform = this.transform as RectTransform;

        if (!String.IsNullOrEmpty(PanelName))
        {
            Singleton<UIManager>.Instance.AddPanelAnimationRelation(PanelName, this);
        }
    }

    void Start()
    {
        // The positions are captured once, so moving the panel after Start does not change them.
        // The start is anchored position plus offset. The end is local position plus offset; for
        // example, localPosition (100,0,0) with offset (0,50) gives (100,50).
        m_FromPosition = m_RectTransform.anchoredPosition + FromPositionOffset;
        m_ToPosition = (Vector2)(m_RectTransform.localPosition + (new Vector3(ToPositionOffset.x, ToPositionOffset.y)));
        m_IsInit = true;

        DoOpen(m_Callback);
    }

    public bool IsPlayOpenAnimation
    {
        get
        {
            return PlayOpenAnimation;
        }
    }

    public bool IsPlayCloseAnimation
    {
        get
        {
            return PlayCloseAnimation;
        }
    }

    public bool IsEnd { get; set; }

    public bool Enabled
    {
        get
        {
            return gameObject.activeSelf && this.enabled;
        }
        set { this.enabled = value; }
    }

    public void DoOpen(Action callback = null)
    {
        Stop(false);
        m_Callback = callback;
        // Before Start the positions are unset, so only the callback is kept for Start to replay.
        if (!m_IsInit)
        {
            return;
        }
        // Snapping to the start position makes each open play the full distance, even after an
        // interrupted close.
        m_RectTransform.anchoredPosition = m_FromPosition;


        m_Tweener = transform.DOLocalMove(m_ToPosition, OpenDuration);
        m_Tweener.SetDelay(OpenDelay).SetEase(OpenEase).OnComplete(OnCompleteHandler).PlayForward();
    }

    public void DoClose(Action callback = null)
    {
        Stop(false);
        m_Callback = callback;

        // Moves from wherever the panel currently is back to m_FromPosition, with no m_IsInit
        // check.
        m_Tweener = transform.DOLocalMove(m_FromPosition, CloseDuration);
        m_Tweener.SetDelay(CloseDelay).SetEase(CloseEase).OnComplete(OnCompleteHandler).PlayForward();
    }

    private void OnCompleteHandler()
    {
        AnimationDoneHandler();
    }

    //动画完成
    private void AnimationDoneHandler()
    {
        Stop(false);

        // Clearing first lets a callback that starts a new animation keep its own callback.
        var callback = m_Callback;
        m_Callback = null;
        if (callback != null)
            callback();
    }

    public void Stop(bool isReset = false)
    {
        if (m_Tweener != null)
        {
            m_Tweener.Kill(isReset);
            m_Tweener = null;
        }
    }
}
