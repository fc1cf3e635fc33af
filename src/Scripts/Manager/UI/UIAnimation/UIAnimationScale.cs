/*
 * Scales this GameObject's transform up from FromScale on open and back down to FromScale on
 * close, using a single DOTween tween, then calls the stored callback once. Awake registers the
 * component with UIManager under PanelName. Start does nothing, so DoOpen plays at once whenever
 * it is called, unlike the alpha and move components.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class UIAnimationScale : MonoBehaviour, IUIAnimation
{
    public Vector3 FromScale = new Vector3(0.3f, 0.3f, 1f);

    public Ease OpenEase = Ease.OutBack;
    public float OpenDelay = 0;
    public float OpenDuration = 0.3f;

    public Vector3 ToScale = Vector3.one;
    public Ease CloseEase = Ease.InBack;
    public float CloseDelay = 0;
    public float CloseDuration = 0.2f;

    public bool PlayOpenAnimation = true;
    public bool PlayCloseAnimation = true;

    private Tweener m_Tweener;

    private Action m_Callback;

    public string PanelName;

    void Awake()
    {
        if (!String.IsNullOrEmpty(PanelName))
        {
            Singleton<UIManager>.Instance.AddPanelAnimationRelation(PanelName, this);
        }
    }

    void Start()
    {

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

        // Resetting to FromScale first makes each open start from the same size even after a
        // cut-short close. With the defaults it grows from (0.3,0.3,1) to (1,1,1).
        gameObject.transform.localScale = FromScale;

        m_Tweener = gameObject.transform.DOScale(Vector3.one, OpenDuration);
        m_Tweener.SetDelay(OpenDelay).SetEase(OpenEase).OnComplete(OnCompleteHandler).PlayForward();
    }

    public void DoClose(Action callback = null)
    {
        Stop(false);
        m_Callback = callback;

        m_Tweener = gameObject.transform.DOScale(FromScale, CloseDuration);
        m_Tweener.SetDelay(CloseDelay).SetEase(CloseEase).OnComplete(OnCompleteHandler).PlayForward();
    }

    private void OnCompleteHandler()
    {
        m_Tweener.Kill();
        AnimationDoneHandler();
    }

    //动画完成
    private void AnimationDoneHandler()
    {
        Stop(false);
        // Clearing before the call lets the callback start another animation without losing that
        // animation's callback.
        var callback = m_Callback;
        m_Callback = null;
        if (callback != null)
            callback();
    }

    public void Stop(bool isReset = false)
    {
        // When isReset is true, DOTween finishes the tween at its end scale before killing it.
        m_Tweener.Kill(isReset);
    }
}
