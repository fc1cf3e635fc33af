/*
 * Screen-blocking mask with a spinning image, closed by clicking the mask. When opened without
 * args or with false as the first argument, the spin starts only after a TimerHeap delay of
 * TIMEOUT; with true it starts at once. Close cancels a pending timer and kills the tweens.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScreenMaskerPanel : Panel
{
    private RawImage Masker;
    private RawImage Pic;

    private Tweener m_AlphaTweener;
    private Tweener m_RotateTweener;
    private uint m_WaitRespondTimeId;

    private const uint TIMEOUT = 1500;
    private const float FROM_ALPHA = 0f;
    private const float TO_ALPHA = 0.6f;
    private const float DURATION = 2f;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        Masker = opLogicBase.GetGameObject("Masker").GetComponent<RawImage>();

        Pic = opLogicBase.GetGameObject("Pic").GetComponent<RawImage>();
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(Masker.gameObject, "Click_MapDown").onClick = ClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        UIEventListener.Get(Masker.gameObject, "Click_MapDown").onClick = null;
    }

    private void ClickHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(typeof(ScreenMaskerPanel));
    }

    public override void Open(object[] arg = null)
    {
        base.Open(arg);
        bool needWaitTime = false;
        if (arg != null)
        {
            needWaitTime = (bool)arg[0];
        }
        // The timer id is kept so that Close or DelayHandler can cancel the wait.
        if (!needWaitTime)
        {
            m_WaitRespondTimeId = Singleton<TimerHeap>.Instance.CallLaterForce(TIMEOUT, DelayHandler);
        }
        else
        {
            DelayHandler();
        }
    }

    private void DelayHandler()
    {
        // Removes a recorded timer and clears the id, so Close later finds nothing to cancel.
        if (m_WaitRespondTimeId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_WaitRespondTimeId);
            m_WaitRespondTimeId = 0;
        }

        PlayRotateLoop();
    }

    private void PlayRotateLoop()
    {
        // Each step turns 90 degrees past the current z angle over 0.8 seconds at linear speed
        // and, on finishing, starts the next step, giving an endless spin until Close kills the
        // tween.
        m_RotateTweener = Pic.transform.DORotate(new Vector3(0, 0, Pic.transform.localEulerAngles.z + 90), 0.8f);
        m_RotateTweener.SetEase(Ease.Linear);
        m_RotateTweener.OnComplete(PlayRotateLoop);
    }

    public override void Close(bool isDestroy = false)
    {
        if (m_WaitRespondTimeId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_WaitRespondTimeId);
            m_WaitRespondTimeId = 0;
        }
        if (m_AlphaTweener != null)
        {
            m_AlphaTweener.Kill(false);
            m_AlphaTweener = null;
        }
        if (m_RotateTweener != null)
        {
            m_RotateTweener.Kill(false);
            m_RotateTweener = null;
        }
        base.Close(isDestroy);
    }

    public override bool IsLockCamera
    {
        get
        {
            return true;
        }
    }

}
