/*
 * Shows short toast messages that slide in near the upper middle of the screen, stay briefly,
 * shrink away and stack upward as new ones arrive. ShowPop either lays a message out at once or
 * queues it in m_Stack when no element can be prepared yet, and Open drains that queue. InitPopElm
 * takes a PopMsgElm from a pool and pushes every visible element up by the new one's height plus
 * spacing. It then starts the new element's animation at the center point. When an element's
 * sequence ends, PopCompleteHandler removes it from the visible list, resets it and returns it to
 * the pool for reuse.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopMsgPanel : Panel
{
    private List<string> m_Stack = new List<string>();   // 缓存信息
    private List<PopMsgElm> m_ElmList = new List<PopMsgElm>();   // 弹框列表
    private List<PopMsgElm> m_PoolList = new List<PopMsgElm>();   // 可复用单元
    private Transform m_RootTransform;  // 根节点
    private GameObject m_ElmGo;
    private PopMsgElm m_PrepareElm;  // 缓存单元（为了避免与弹框未播放开始时的开始及覆盖问题）
    /// <summary>
    /// Canvas-space point where new messages appear; older ones are moved upward from it.
    /// </summary>
    private Vector3 m_CenterPosition;

    private const float Distance = 10f;
    /// <summary>
    /// Vertical screen fraction for the center point; on a 1080x1920 screen it gives (540, 1536)
    /// before the canvas conversion.
    /// </summary>
    private const float HeightRate = 0.8f;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_RootTransform = opLogicBase.GetComponent<Transform>("LayoutRect");
        m_ElmGo = opLogicBase.GetGameObject("Root");
        m_ElmGo.SetActive(false);

        m_CenterPosition = new Vector3(Screen.width * 0.5f, Screen.height * HeightRate, 0f);
        m_CenterPosition = Singleton<UIManager>.Instance.GetCanvasFitPosition(m_CenterPosition);
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // Takes only the first queued message here; InitPopElm then drains the rest of the queue
        // through its own recursion.
        if (m_Stack.Count > 0)
        {
            string str = m_Stack[0];
            m_Stack.RemoveAt(0);
            InitPopElm(str);
        }
    }

    public void ShowPop(string info)
    {
        if (string.IsNullOrEmpty(info))
        {
            return;
        }

        // m_ElmGo is null until Init has run, so messages sent before the panel is built wait in
        // the queue until Open.
        if (m_PrepareElm != null || m_ElmGo == null)  // 已有正在缓存的单元 || 已未开始加载界面
        {
            m_Stack.Add(info);  // 上堆栈
            return;
        }

        InitPopElm(info);
    }

    /// <summary>
    /// 初始化弹框单元
    /// </summary>
    private void InitPopElm(string info)
    {
        // GetElm must run after Init because it clones the m_ElmGo template; Reset hides the
        // element and stops tweens left from an earlier use.
        m_PrepareElm = GetElm();
        m_PrepareElm.Reset();
        // Lays out the text first, so Height is valid before the stack offsets below are computed.
        m_PrepareElm.InitLayout(info);

        // 播放已存在弹框（包括缓存单元）的动画
        if (m_ElmList.Count > 0)
        {
            // Example: new height 40, visible list [A h30, B h50]: B (newest) moves to 40+10=50
            // above center, then y=50+50+10=110 and A moves to 110, so the newest message stays
            // nearest the new one.
            float y = m_PrepareElm.Height + Distance;   // 先加上缓存单元的高度（即相对缓存单元的间距）

            for (int i = m_ElmList.Count - 1; i >= 0; i--)   // 倒序，先给最下面的单元顶起高度
            {
                PopMsgElm elm = m_ElmList[i];
                elm.RootMoveTo(m_CenterPosition + new Vector3(0f, y, 0f));
                y += (elm.Height + Distance);  // 移动完毕一个单元后累加单元高度 + 间距
            }
        }

        // 播放缓存单元的动画
        m_PrepareElm.Play(m_CenterPosition, PopCompleteHandler);
        // The list stays oldest first, which the reverse loop above depends on.
        m_ElmList.Add(m_PrepareElm);
        m_PrepareElm = null;

        // Each nested call pulls one more message, so this recursion empties the whole queue in
        // one pass, one level per queued message.
        if (m_Stack.Count > 0)   // 处理缓存的弹框信息
        {
            string str = m_Stack[0];
            m_Stack.RemoveAt(0);
            InitPopElm(str);
        }
    }

    private void PopCompleteHandler(PopMsgElm elm)
    {
        // The Contains check keeps an element that ClearAll already dropped from the list out of
        // the pool.
        if (m_ElmList.Contains(elm))
        {
            m_ElmList.Remove(elm);
            elm.Reset();
            Recover(elm);
        }
    }

    public void ClearAll()
    {
        // Hides and stops every element and empties the queue; visible elements are cleared from
        // the list but not put into m_PoolList.
        if (m_PrepareElm != null)
        {
            m_PrepareElm.Reset();
            m_PrepareElm = null;
        }

        if (m_ElmList.Count > 0)
        {
            for (int i = 0; i < m_ElmList.Count; i++)
            {
                m_ElmList[i].Reset();
            }

            m_ElmList.Clear();
        }

        m_Stack.Clear();
    }

    // ******************************************************列表项缓存池管理******************************************************
    public PopMsgElm GetElm()
    {
        // Reuses the oldest pooled element first; otherwise clones the inactive template under
        // LayoutRect with zero position and unit scale.
        if (m_PoolList.Count > 0)
        {
            PopMsgElm elm = m_PoolList[0];
            m_PoolList.RemoveAt(0);
            return elm;
        }

        PopMsgElm result = new PopMsgElm();
        result.SetDisplayObject(UnityEngine.Object.Instantiate(m_ElmGo));
        result.DisplayObject.transform.SetParent(m_RootTransform);
        result.DisplayObject.transform.localPosition = Vector3.zero;
        result.DisplayObject.transform.localScale = Vector3.one;

        return result;
    }

    public void Recover(PopMsgElm elm)
    {
        // Skips duplicates so one element can't be handed out twice by GetElm.
        if (!m_PoolList.Contains(elm))
        {
            m_PoolList.Add(elm);
        }
    }
}

/// <summary>
/// One toast: the outer DisplayObject is placed and moved by the panel, while the inner MsgInfo
/// rect runs its own slide, fade and shrink. Because each moves a different transform, a stack push
/// and the element's own animation can run at the same time without fighting.
/// </summary>
public class PopMsgElm : SubPanel
{
    private RectTransform m_RootRect;
    private Image m_BgImage;
    private Text m_Text;
    private Sequence m_SelfSequence;  // 主動畫
    private Tween m_RootTweener;

    private Color m_InitBgColor;
    private Color m_InitTextColor;
    private Color m_FinalBgColor;
    private Color m_FinalTextColor;

    private Action<PopMsgElm> m_CompleteHandler;

    private const float MoveDistance = -80f;
    private const float FadeDuration = 0.4f;
    private const float DelayTime = 2.5f;

    protected override void Init()
    {
        base.Init();

        m_RootRect = opLogicBase.GetComponent<RectTransform>("MsgInfo");
        m_BgImage = opLogicBase.GetComponent<Image>("Rect");
        m_Text = opLogicBase.GetComponent<Text>("Text");

        // The prefab's colors become the fully visible targets; the start colors copy them with
        // alpha 0 so the message fades in.
        m_FinalBgColor = m_BgImage.color;
        m_FinalTextColor = m_Text.color;

        m_InitBgColor = new Color(m_FinalBgColor.r, m_FinalBgColor.g, m_FinalBgColor.b, 0f);
        m_InitTextColor = new Color(m_FinalTextColor.r, m_FinalTextColor.g, m_FinalTextColor.b, 0f);
    }

    public void InitLayout(string info)
    {
        m_Text.text = info;
        DisplayObject.SetActive(true);
        // Parks the element far off screen while active, so the forced rebuild below sizes MsgInfo
        // to the text without the message showing at a wrong spot.
        DisplayObject.transform.localPosition = new Vector3(-9999, -9999);
        m_RootRect.localPosition = Vector3.zero;

        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RootRect);
    }

    public void Play(Vector3 startPosition, Action<PopMsgElm> completeHandler)
    {
        m_CompleteHandler = completeHandler;
        m_BgImage.color = m_InitBgColor;
        m_Text.color = m_InitTextColor;
        DisplayObject.transform.localPosition = startPosition;
        // The inner rect starts 80 units below its resting place and slides up to 0 during the
        // fade-in.
        m_RootRect.localPosition = new Vector3(0f, MoveDistance, 0f);

        // Kills any sequence from an earlier Play, so its completion callback can't fire for the
        // new use.
        if (m_SelfSequence != null)
        {
            m_SelfSequence.Kill(false);
            m_SelfSequence = null;
        }

        // Timeline: 0.4s slide and fade in, a 2.5s hold, a 0.4s shrink to zero scale, then
        // PlayDoneHandler, about 3.3s in all.
        m_SelfSequence = DOTween.Sequence();
        m_SelfSequence.Append(m_RootRect.DOLocalMoveY(0f, FadeDuration).SetEase(Ease.OutQuart));  
        m_SelfSequence.Join(m_BgImage.DOColor(m_FinalBgColor, FadeDuration).SetEase(Ease.OutQuart));
        m_SelfSequence.Join(m_Text.DOColor(m_FinalTextColor, FadeDuration).SetEase(Ease.OutQuart));
        m_SelfSequence.AppendInterval(DelayTime);
        m_SelfSequence.Append(m_RootRect.DOScale(0f, FadeDuration).SetEase(Ease.OutQuart));
        m_SelfSequence.AppendCallback(PlayDoneHandler);
        m_SelfSequence.Play();
    }

    private void PlayDoneHandler()  // DOTween播放完毕回调由DO管理自动释放，无需手动释放，否则容易导致弹框点击日志报错异常（继续触发已释放的动画）
    {
        m_SelfSequence = null;
        if (m_CompleteHandler != null)
        {
            // The handler is cleared before it is invoked, so it runs at most once per Play even
            // if the callback resets this element.
            Action<PopMsgElm> temp = m_CompleteHandler;
            m_CompleteHandler = null;
            temp(this);
        }
    }

    /// <summary>
    /// 为了安全起见，收缩动画不采用OnComplete方式，采用累积动画之后，一起OnComplete方式，同时也为了避免，位置刷新报错时，无法执行OnComplete（类似导弹等待接口时阻断）的问题
    /// </summary>
    public void RootMoveTo(Vector3 toPosition)
    {
        // A newer push stops the previous move, so the element heads straight for its latest slot.
        if (m_RootTweener != null)
        {
            m_RootTweener.Kill(false);
            m_RootTweener = null;
        }

        m_RootTweener = DisplayObject.transform.DOLocalMove(toPosition, FadeDuration).SetEase(Ease.OutQuart);
        m_RootTweener.PlayForward();
    }

    public void Reset()
    {
        DisplayObject.SetActive(false);
        DisplayObject.transform.localPosition = new Vector3(-9999, -9999);
        m_RootRect.localPosition = Vector3.zero;
        // Scale must be restored here because the end of Play shrinks the rect to zero.
        m_RootRect.localScale = Vector3.one;
        m_CompleteHandler = null;

        if (m_SelfSequence != null)
        {
            m_SelfSequence.Kill(false);
            m_SelfSequence = null;
        }

        if (m_RootTweener != null)
        {
            m_RootTweener.Kill(false);
            m_RootTweener = null;
        }
    }

    /// <summary>
    /// Height of the laid-out message box; only accurate after InitLayout has forced the layout
    /// rebuild.
    /// </summary>
    public float Height
    {
        get { return m_RootRect.sizeDelta.y;  }
    }
}
