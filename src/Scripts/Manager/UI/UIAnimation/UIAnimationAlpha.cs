/*
 * Fades every active RawImage, Image and SpriteRenderer under this GameObject between FromAlpha
 * and ToAlpha with DOTween, then reports completion through a one-shot callback. Awake registers
 * the component with UIManager under PanelName. Start marks it initialized and replays any DoOpen
 * that came earlier. Open and close each kill running tweens through Stop, gather the graphics
 * again, start one tween per graphic and set a counter to their total. Each finished tween
 * decrements the counter, and the last one clears the tween list and invokes the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class UIAnimationAlpha : MonoBehaviour, IUIAnimation
{
    public float ToAlpha = 1f;

    public Ease OpenEase = Ease.OutCirc;
    public float OpenDelay = 0;
    public float OpenDuration = 0.3f;


    public Ease CloseEase = Ease.InCirc;
    public float CloseDelay = 0;
    public float CloseDuration = 0.2f;

    public bool PlayOpenAnimation = true;
    public bool PlayCloseAnimation = true;

    /// <summary>
    /// Holds the tweens of the current open or close. Stop kills and clears them, so a new run
    /// never overlaps an old one.
    /// </summary>
    List<Tweener> m_Tweeners = new List<Tweener>();

    private RawImage[] m_RawImageList;
    private Image[] m_ImageList;
    private SpriteRenderer[] m_SpriteList;


    private Action m_Callback;

    /// <summary>
    /// Counts the tweens of the current run that are still unfinished. It is set to the graphic
    /// count and decremented by OnCompleteHandler.
    /// </summary>
    private int m_MaxAnimation = 0;

    private bool m_IsInit;

    void Awake()
    {
        if (!String.IsNullOrEmpty(PanelName))
        {
            Singleton<UIManager>.Instance.AddPanelAnimationRelation(PanelName, this);
        }
    }

    void Start()
    {
        m_IsInit = true;

        // Replays an open that was requested before Start, using the callback DoOpen stored. If
        // none was requested, m_Callback is null and the open still plays, with no callback.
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
            // activeSelf ignores parents, so this can be true while an inactive ancestor hides the
            // panel.
            return gameObject.activeSelf && this.enabled;
        }
        set { this.enabled = value; }
    }

    public string PanelName;



    public float FromAlpha;

    public void DoOpen(Action callback = null)
    {
        Stop(false);
        m_Callback = callback;

        // Before Start only the callback is kept, and Start runs the open later with it.
        if (!m_IsInit)
        {
            return;
        }

        m_RawImageList = gameObject.GetComponentsInChildren<RawImage>();
        m_ImageList = gameObject.GetComponentsInChildren<Image>();
        m_SpriteList = gameObject.GetComponentsInChildren<SpriteRenderer>();

        // The counter equals the tween count. For example, one RawImage plus two Images gives 3,
        // and the callback fires after the third tween completes. With no graphics, nothing starts
        // and the callback is not invoked.
        m_MaxAnimation = 0;
        m_MaxAnimation += m_RawImageList.Length;
        m_MaxAnimation += m_ImageList.Length;
        m_MaxAnimation += m_SpriteList.Length;

        for (int i = 0; i < m_RawImageList.Length; i++)
        {
            var img = m_RawImageList[i];
            // Only alpha is reset to FromAlpha and RGB is kept, so each open fades from the same
            // starting value.
            img.color = new Color(img.color.r, img.color.g, img.color.b, FromAlpha);

            var tweener = DOTweenModuleUI.DOFade(img, ToAlpha, OpenDuration);
            tweener.SetDelay(OpenDelay).SetEase(OpenEase).OnComplete(OnCompleteHandler).PlayForward();
            m_Tweeners.Add(tweener);


        }
        for (int i = 0; i < m_ImageList.Length; i++)
        {
            var img = m_ImageList[i];
            img.color = new Color(img.color.r, img.color.g, img.color.b, FromAlpha);

            var tweener = DOTweenModuleUI.DOFade(img, ToAlpha, OpenDuration);
            tweener.SetDelay(OpenDelay).SetEase(OpenEase).OnComplete(OnCompleteHandler).PlayForward();
            m_Tweeners.Add(tweener);

        }
        for (int i = 0; i < m_SpriteList.Length; i++)
        {
            var img = m_SpriteList[i];
            img.color = new Color(img.color.r, img.color.g, img.color.b, FromAlpha);
            var tweener = DOTweenModuleSprite.DOFade(img, ToAlpha, OpenDuration);
            tweener.SetDelay(OpenDelay).SetEase(OpenEase).OnComplete(OnCompleteHandler).PlayForward();
            m_Tweeners.Add(tweener);
        }
    }

    /// <summary>
    /// Runs even before Start. It fades each graphic from its current alpha back to FromAlpha, with
    /// no reset first.
    /// </summary>
    public void DoClose(Action callback = null)
    {
        Stop(false);
        m_Callback = callback;

        m_RawImageList = gameObject.GetComponentsInChildren<RawImage>();
        m_ImageList = gameObject.GetComponentsInChildren<Image>();
        m_SpriteList = gameObject.GetComponentsInChildren<SpriteRenderer>();

        m_MaxAnimation = 0;
        m_MaxAnimation += m_RawImageList.Length;
        m_MaxAnimation += m_ImageList.Length;
        m_MaxAnimation += m_SpriteList.Length;

        for (int i = 0; i < m_RawImageList.Length; i++)
        {
            var tweener = DOTweenModuleUI.DOFade(m_RawImageList[i], FromAlpha, CloseDuration);
            tweener.SetDelay(CloseDelay).SetEase(CloseEase).OnComplete(OnCompleteHandler).PlayForward();
            m_Tweeners.Add(tweener);
        }
        for (int i = 0; i < m_ImageList.Length; i++)
        {
            var img = m_ImageList[i];

            var tweener = DOTweenModuleUI.DOFade(img, FromAlpha, CloseDuration);
            tweener.SetDelay(CloseDelay).SetEase(CloseEase).OnComplete(OnCompleteHandler).PlayForward();
            m_Tweeners.Add(tweener);
        }
        for (int i = 0; i < m_SpriteList.Length; i++)
        {
            var tweener = DOTweenModuleSprite.DOFade(m_SpriteList[i], FromAlpha, CloseDuration);
            tweener.SetDelay(CloseDelay).SetEase(CloseEase).OnComplete(OnCompleteHandler).PlayForward();
            m_Tweeners.Add(tweener);
        }
    }

    //动画完成计数
    private void OnCompleteHandler()
    {
        m_MaxAnimation--;
        if (m_MaxAnimation > 0)
        {
            return;
        }

        AnimationDoneHandler();
    }

    //动画完成
    private void AnimationDoneHandler()
    {
        Stop(false);

        // The callback is cleared before it runs, so a callback that starts another open or close
        // keeps the new callback it sets.
        var callback = m_Callback;
        m_Callback = null;
        if (callback != null)
            callback();
    }

    //停止动画
    public void Stop(bool isReset = false)
    {
        if (m_Tweeners != null && m_Tweeners.Count > 0)
        {
            for (int i = 0; i < m_Tweeners.Count; i++)
            {
                // isReset is DOTween's complete flag: true snaps each tween to its end value
                // before killing it.
                m_Tweeners[i].Kill(isReset);
            }
            m_Tweeners.Clear();
        }

        m_MaxAnimation = 0;
    }
}
