/*
 * Init clones the prefab that UIManager returns for the type, names the clone after the type and
 * wraps it in an opLogicBase for node lookup. Open adds events once. PlayCloseAnimation calls
 * Close, which removes them before the close animation runs. When every bound animation has
 * finished, the panel hides or, if asked to destroy, frees its object. Setting LayerSort writes
 * the order into the root Canvas, if there is one. Running animations are counted, and a version
 * bumped on each stop makes callbacks from stopped runs do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面基类：由UIManager创建、分层、缓存和关闭，节点通过opLogicBase按名字查找
/// </summary>
public class Panel : IPanel
{
    protected Type m_UIType;
    protected GameObject m_DisplayObject;
    protected Transform m_Transform;

    private Canvas m_Canvas;
    private int m_LayerSort;
    /// <summary>
    /// This flag pairs AddEvent and RemoveEvent, so repeated Open or Close calls run each only
    /// once.
    /// </summary>
    private bool m_IsEventAdded;
    /// <summary>
    /// Set by PlayCloseAnimation and read when the close animation ends, to choose between destroy
    /// and hide.
    /// </summary>
    private bool m_IsDestroy;

    // 绑定的界面动画，及正在播放的动画计数
    private List<IUIAnimation> m_Animations = new List<IUIAnimation>();
    private bool m_IsPlayingUiAnimation;
    /// <summary>
    /// Counts the animations still running in the current play; the done callback acts only when
    /// this reaches zero.
    /// </summary>
    private int m_PlayingCount;
    /// <summary>
    /// Bumped by every StopPanelAnimation, which PlayAnimation calls first. A callback whose
    /// captured version differs belongs to an earlier run and is ignored.
    /// </summary>
    private int m_AnimationVersion;

    protected opLogicBase opLogicBase { get; private set; }

    public virtual void Init(Type uiType)
    {
        m_UIType = uiType;
        m_DisplayObject = UnityEngine.Object.Instantiate(Singleton<UIManager>.Instance.GetPrefab(uiType)) as GameObject;
        // Renaming drops the (Clone) suffix that Unity adds to instantiated objects.
        m_DisplayObject.name = uiType.Name;
        m_Transform = m_DisplayObject.transform;
        // m_Canvas is null when the prefab root has no Canvas, and SortUpdateHandler then leaves
        // sorting alone.
        m_Canvas = m_DisplayObject.GetComponent<Canvas>();
        opLogicBase = new opLogicBase(m_DisplayObject);
    }

    public virtual string GetPrefabName()
    {
        // By default the prefab name is the runtime class name, so each subclass maps to a prefab
        // named after itself unless it overrides this.
        return GetType().Name;
    }

    public virtual void Open(object[] args = null)
    {
        if (!m_IsEventAdded)
        {
            m_IsEventAdded = true;
            AddEvent();
        }
    }

    /// <summary>
    /// 界面被关闭时调用（关闭动画播放前）
    /// </summary>
    public virtual void Close(bool isDestroy)
    {
        // Close only removes events; hiding or destroying is left to the close animation's end
        // handler.
        if (m_IsEventAdded)
        {
            m_IsEventAdded = false;
            RemoveEvent();
        }
    }

    public virtual void Show()
    {
        if (m_DisplayObject != null)
            m_DisplayObject.SetActive(true);
    }

    public virtual void Hide()
    {
        if (m_DisplayObject != null)
            m_DisplayObject.SetActive(false);
    }

    protected virtual void AddEvent()
    {
    }

    protected virtual void RemoveEvent()
    {
    }

    public GameObject DisplayObject
    {
        get { return m_DisplayObject; }
    }

    public int LayerSort
    {
        get { return m_LayerSort; }
        set
        {
            m_LayerSort = value;
            // Each assignment applies sorting at once, even when the value is unchanged.
            SortUpdateHandler();
        }
    }

    /// <summary>
    /// 排序改变时刷新界面画布的层级
    /// </summary>
    protected virtual void SortUpdateHandler()
    {
        if (m_Canvas != null)
        {
            // overrideSorting lets this canvas use its own order instead of its parent's, so the
            // sortingOrder below takes effect.
            m_Canvas.overrideSorting = true;
            m_Canvas.sortingLayerName = "UI";
            m_Canvas.sortingOrder = m_LayerSort;
        }
    }

    /// <summary>
    /// 铺满UIRoot
    /// </summary>
    public void ResetLayout()
    {
        // Position is zeroed and scale set to one. The anchors at 0 and 1 with zero offsets then
        // make the rect match its parent's size exactly.
        m_Transform.localPosition = Vector3.zero;
        m_Transform.localScale = Vector3.one;
        var rect = m_DisplayObject.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }
    }

    public virtual bool IsLockCamera
    {
        get { return false; }
    }

    public virtual bool IsPauseTime
    {
        get { return false; }
    }

    #region 界面动画
    public void BindAnimation(IUIAnimation animation)
    {
        // Binding the same animation twice does nothing, so it is never played or counted twice.
        if (!m_Animations.Contains(animation))
            m_Animations.Add(animation);
    }

    public bool IsPlayingUiAnimation
    {
        get { return m_IsPlayingUiAnimation; }
    }

    public void PlayOpenAnimation()
    {
        PlayAnimation(true, null);
    }

    public void PlayCloseAnimation(bool isDestroy)
    {
        // m_IsDestroy is stored before the animation starts, because the done handler runs inside
        // PlayAnimation when there is nothing to play.
        m_IsDestroy = isDestroy;
        Close(isDestroy);
        PlayAnimation(false, CloseAnimationDoneHandler);
    }

    public void StopPanelAnimation(bool isReset)
    {
        // Raising the version before stopping makes any done callback from the old run return
        // early, whether Stop fires it or it arrives later.
        m_AnimationVersion++;
        for (int i = 0; i < m_Animations.Count; i++)
        {
            m_Animations[i].Stop(isReset);
        }
        m_IsPlayingUiAnimation = false;
        m_PlayingCount = 0;
    }

    /// <summary>
    /// 关闭动画播放完毕：隐藏，或销毁显示对象
    /// </summary>
    protected virtual void CloseAnimationDoneHandler()
    {
        if (m_IsDestroy)
        {
            // After destroy, the list is cleared and m_DisplayObject is nulled, so Show and Hide
            // then do nothing on this instance.
            m_Animations.Clear();
            if (m_DisplayObject != null)
            {
                UnityEngine.Object.Destroy(m_DisplayObject);
                m_DisplayObject = null;
            }
        }
        else
        {
            Hide();
        }
    }

    private void PlayAnimation(bool isOpen, Action doneHandler)
    {
        // Stopping first resets the count and version. An open that interrupts a close, or the
        // reverse, therefore never runs the old run's handler.
        StopPanelAnimation(false);

        // Only enabled animations that play in this direction are counted.
        var playList = m_Animations.FindAll(anim => anim.Enabled && (isOpen ? anim.IsPlayOpenAnimation : anim.IsPlayCloseAnimation));
        if (playList.Count <= 0)
        {
            // With nothing to play, the handler runs at once, and no AnimationUpdate event is sent
            // in that case.
            if (doneHandler != null)
                doneHandler();
            return;
        }

        // The version is captured so the closure can tell whether its run is still current.
        var version = m_AnimationVersion;
        m_IsPlayingUiAnimation = true;
        m_PlayingCount = playList.Count;
        Action animDone = () =>
        {
            // 已被停止或重新播放的动画回调不处理
            if (version != m_AnimationVersion || --m_PlayingCount > 0) return;

            // This part runs once, for the last callback; e.g. with three animations, the first
            // two callbacks bring the count to 2 and 1 and return, and the third reaches 0 and
            // continues.
            m_IsPlayingUiAnimation = false;
            if (doneHandler != null)
                doneHandler();
            // AnimationUpdate is sent only after the done handler has run.
            Singleton<UIManager>.Instance.DispatchEvent(UIEventType.AnimationUpdate, this);
        };

        for (int i = 0; i < playList.Count; i++)
        {
            // m_PlayingCount is set before any animation starts, so an animation that calls back
            // at once still counts down correctly.
            if (isOpen)
                playList[i].DoOpen(animDone);
            else
                playList[i].DoClose(animDone);
        }
    }
    #endregion
}
