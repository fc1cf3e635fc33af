/*
 * Base for floating reward labels built from pooled glyph sprites. Play asks the virtual
 * GetPrefix, GetValue and GetSuffix hooks for text and fetches one sprite per part from
 * RewardPopManager. It lays the sprites out in a row and, after a random delay, shows and tweens
 * the label before dispatching Complete. Subclasses choose the text and the tint. Recover hands
 * the glyphs back and parks the root so the pooled instance can be replayed, and Impl reattaches
 * it to the map's effect layer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 弹出物基类
/// </summary>
public abstract class BaseRewardPop : EventListener<RewardPopEventType>, IRewardPopElm {

    /// <summary>
    /// Built lazily on the first Play and kept across pool reuse; only its glyph children are
    /// swapped.
    /// </summary>
    protected GameObject m_Root;
    protected Vector3 m_Offset;
    protected int m_Value;
    protected bool m_IsCrit;
    protected Vector2 m_Size;
    protected Sequence m_Sequence;
    protected string m_Id;

    private Color m_Color = Color.white;
    private Transform m_LayoutTransform;
    /// <summary>
    /// Glyph renderers in display order, held until ClearSprite returns them to the manager.
    /// </summary>
    private List<SpriteRenderer> m_Caches = new List<SpriteRenderer>();
    /// <summary>
    /// Zero means no pending delay timer.
    /// </summary>
    private uint m_DelayTimeId;

    private const float Padding = 0f;
    private const float Duration = 0.6f;
    private const float MoveSize = 0.4f;
    private const float Scale = 1f;
    private const float DelayMin = 0f;
    private const float DelayMax = 0.1f;

    public virtual void Play(string id, Vector3 offset, int value, bool isCrit)
    {
        // Cancels leftovers from a previous run so a reused instance cannot fire a stale callback.
        ClearTweener();
        ClearDelayTimer();

        m_Id = id;
        m_Offset = offset;
        m_Value = value;
        m_IsCrit = isCrit;

        if (m_Root == null)
        {
            m_Root = new GameObject();
            m_Root.name = "PopRewardMath";

            GameObject goLayout = new GameObject();
            goLayout.name = "Root";
            goLayout.transform.SetParent(m_Root.transform);
            goLayout.transform.localScale = new Vector3(Scale, Scale, Scale);
            goLayout.transform.localPosition = Vector3.zero;
            m_LayoutTransform = goLayout.transform;
        }

        ClearSprite();
        string str_prefix = GetPrefix();
        if (!string.IsNullOrEmpty(str_prefix))
        {
            SpriteRenderer sr_prefix = GetSprite(str_prefix, false);
            m_Caches.Add(sr_prefix);
        }
        string str_value = GetValue();
        if (!string.IsNullOrEmpty(str_value))
        {
            // Each character becomes its own glyph sprite, so "x12" needs the glyphs "x", "1" and
            // "2".
            for (int i = 0; i < str_value.Length; i++)
            {
                string str = str_value.Substring(i, 1);
                // Passing true tints value glyphs with m_Color, while prefix and suffix glyphs
                // stay white.
                SpriteRenderer sr_value = GetSprite(str, true);
                m_Caches.Add(sr_value);
            }
        }
        string str_suffix = GetSuffix();
        if (!string.IsNullOrEmpty(str_suffix))
        {
            SpriteRenderer sr_suffix = GetSprite(str_suffix, false);
            m_Caches.Add(sr_suffix);
        }
        UpdateLayout();
        // Starts small at 0.1, the same constant as the maximum delay, and DelayToPlay tweens it
        // up to 0.7.
        m_Root.transform.localScale = new Vector3(DelayMax, DelayMax, DelayMax);
        m_Root.transform.position = offset;

        m_Root.SetActive(false);
        m_Root.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
        // A random wait of 0 to 0.1 s staggers pops that start together; the timer id is kept so
        // it can be cancelled.
        m_DelayTimeId = Singleton<TimerHeap>.Instance.CallLaterForce(RandomUtils.GetRandom(DelayMin, DelayMax), DelayToPlay);
    }
    private void DelayToPlay()
    {
        // Cleared first, because the timer has already fired and ClearDelayTimer must not remove
        // it again.
        m_DelayTimeId = 0;
        m_Root.SetActive(true);
        // Rises 0.4 units while scaling to 0.7 over 0.6 s, holds for 0.2 s, then calls
        // PlayDoneHandler, about 0.8 s after the delay.
        m_Sequence = DOTween.Sequence()
        .Append(m_Root.transform.DOMoveY(m_Root.transform.position.y + MoveSize, Duration).SetEase(Ease.OutBack))
       .Join(m_Root.transform.DOScale(0.7f, Duration).SetEase(Ease.OutBack))
       .AppendInterval(0.2f)
       .AppendCallback(PlayDoneHandler)
       .Play();
    }
    /// <summary>
    /// The name must exist in the manager's glyph store; an unknown name makes GetSignSprite return
    /// null.
    /// </summary>
    private SpriteRenderer GetSprite(string str, bool fillColor)
    {
        SpriteRenderer sprite = Singleton<RewardPopManager>.Instance.GetSignSprite(str);
        sprite.transform.SetParent(m_LayoutTransform);
        sprite.sortingLayerName = "GameMap";
        sprite.sortingOrder = 5;
        sprite.transform.localPosition = Vector3.zero;
        sprite.transform.localScale = Vector3.one;
        // RecoverSignSprite files renderers under their name, so the clone's default "(Clone)"
        // name must be replaced by the glyph key.
        sprite.name = str;
        sprite.color = fillColor ? m_Color : Color.white;
        return sprite;
    }
    protected virtual string GetPrefix()
    {
        return null;
    }
    protected virtual string GetValue()
    {
        return StringUtils.GetSimpleValue(m_Value, true, true);
    }
    protected virtual string GetSuffix()
    {
        return null;
    }
    protected virtual SpriteLayoutType GetLayout()
    {
        return SpriteLayoutType.Center;
    }
    public virtual Color Color
    {
        get
        {
            return m_Color;
        }
        set
        {
            m_Color = value;
            // Unlike GetSprite, this retints every current glyph, prefix and suffix included.
            if (m_Caches.Count > 0)
            {
                for (int i = 0; i < m_Caches.Count; i++)
                {
                    m_Caches[i].color = m_Color;
                }
            }
        }
    }
    private void ClearSprite()
    {
        for (int i = 0, size = m_Caches.Count; i < size; i++)
        {
            Singleton<RewardPopManager>.Instance.RecoverSignSprite(m_Caches[i]);
        }
        m_Caches.Clear();
    }
    /// <summary>
    /// Places active glyphs left to right from their pivots, in world units. Example: two 32 px
    /// glyphs at 100 ppu with pivot x 16 sit at 0.16 and 0.48, and width becomes 0.64. Center
    /// alignment then shifts the row by -0.32. With no glyphs, m_Size keeps its previous value.
    /// </summary>
    protected void UpdateLayout()
    {
        if (m_Caches != null && m_Caches.Count > 0)
        {
            m_Size.Set(0, 0);
            float origin_x = 0f;
            for (int i = 0; i < m_Caches.Count; i++)
            {
                SpriteRenderer render = m_Caches[i];
                if (render.gameObject.activeSelf)
                {
                    Sprite sprite = render.sprite;
                    render.transform.localPosition = new Vector3(origin_x + sprite.pivot.x / sprite.pixelsPerUnit, 0f, 0f);
                    origin_x += sprite.rect.width / sprite.pixelsPerUnit + Padding;

                    float height = sprite.rect.height / sprite.pixelsPerUnit;
                    m_Size.y = Mathf.Max(m_Size.y, height);
                }
            }
            m_Size.x = origin_x;
        }
        SpriteLayoutType layout = GetLayout();
        switch (layout)
        {
            case SpriteLayoutType.Left:
                m_LayoutTransform.localPosition = Vector3.zero;
                break;
            case SpriteLayoutType.Center:
                m_LayoutTransform.localPosition = new Vector3(-Size.x * Scale * 0.5f, 0f, 0f);
                break;
            case SpriteLayoutType.Right:
                m_LayoutTransform.localPosition = new Vector3(-Size.x * Scale, 0f, 0f);
                break;
        }
    }
    public Vector2 Size
    {
        get
        {
            return m_Size;
        }
    }
    private void MoveDoneHandler()
    {
        ClearTweener();
    }
    /// <summary>
    /// RewardPopManager listens for Complete to recycle this instance and start the next queued
    /// pop.
    /// </summary>
    private void PlayDoneHandler()
    {
        ClearTweener();
        DispatchEvent(RewardPopEventType.Complete, null);
    }
    private void ClearDelayTimer()
    {
        if (m_DelayTimeId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_DelayTimeId);
            m_DelayTimeId = 0;
        }
    }
    private void ClearTweener()
    {
        if (m_Sequence != null)
        {
            m_Sequence.Kill();
            m_Sequence = null;
        }
    }
    public virtual void Stop()
    {
        ClearTweener();

        // Hands this instance to the pool manager after killing the tween.
        Singleton<PoolManager>.Instance.Recover(this);
    }

    /// <summary>
    /// 当前实例标识
    /// </summary>
    public string Id
    {
        get
        {
            return m_Id;
        }
    }

    /// <summary>
    /// On a fresh instance m_Root is still null and Play builds it.
    /// </summary>
    public virtual void Impl()
    {
        if (m_Root != null)
        {
            m_Root.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
            m_Root.SetActive(true);
        }
    }
    public virtual void Recover()
    {
        // Listeners are dropped first so no one hears a late Complete from a recycled instance.
        ClearEventListener();
        ClearTweener();
        ClearDelayTimer();
        ClearSprite();
        m_Color = Color.white;
        if (m_Root != null)
        {
            m_Root.SetActive(false);
            m_Root.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
        }
    }
}
