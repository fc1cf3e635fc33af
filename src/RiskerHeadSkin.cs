/*
 * Manages a pooled head display for a resident actor, loading the head prefab asynchronously once
 * and keeping it across pool reuse. Display properties can be set before the prefab exists: they
 * are stored in fields and applied by UpdateState when the prefab arrives or when Init runs again.
 * UpdateSkin rebuilds the face from the actor's skin data. It hides every part, cancels pending
 * part loads, then shows the head parts of base skins not overridden by an overlay, followed by
 * the overlay skins. Parts found in the model's cache are applied at once; others are loaded and
 * applied in PartLoadCompleteHandler.
 */
using System;
using System.Collections.Generic;
using Actor;
using UnityEngine;

public class RiskerHeadSkin: IHeadSkin, IPoolInstance
{
    protected Dictionary<SkinType, int> m_CacheSkins = new Dictionary<SkinType, int>();
    
    /// <summary>
    /// Part configs whose sprites are still loading, kept so the next UpdateSkin can stop those
    /// loads before starting new ones.
    /// </summary>
    protected List<SkinPartConfigLO> m_SkinPartLoaders = new List<SkinPartConfigLO>();
    
    protected DirectionType m_DirectionType = DirectionType.RightDown;
    protected float m_Scale = 1;
    protected bool m_Visible = true;
    /// <summary>
    /// Default layer, matching the layer Recover puts back on the skin root.
    /// </summary>
    protected int m_Layer = 10;
    protected int m_SortOrder = 0;
    
    protected bool m_IsUnderMask = false;
    /// <summary>
    /// Id of the pending prefab load, or 0 when none is outstanding.
    /// </summary>
    protected uint m_LoaderId;
    
    protected ResidentActor m_Actor;
    protected RiskerHeadSkinBinder m_Binder;
    protected GameObject m_Skin;
    protected Transform m_Parent;
    
    private const string PrefabName = "RiskerHead";
    
    /// <summary>
    /// With no skin yet, an async load starts and UpdateState runs on completion; a recovered
    /// instance still holds its skin and is refreshed at once.
    /// </summary>
    public virtual void Init(ResidentActor actor, Transform parent)
    {
        m_Actor = actor;
        m_Parent = parent;
        
        if (m_Skin == null)
        {
            m_LoaderId = Singleton<GameResMgr>.Instance.GetPrefabAsync(PrefabName, PrefabSubFolderName.ActorSkinRoots,SkinLoadComplete);
        }
        else
        {
            UpdateState();
        }   
    }
    
    protected virtual void SkinLoadComplete(object data, object args)
    {
        m_LoaderId = 0;
        m_Skin = (GameObject) UnityEngine.Object.Instantiate(data as UnityEngine.Object);
        m_Binder = m_Skin.GetComponent<RiskerHeadSkinBinder>();
        UpdateState();
    }
    
    /// <summary>
    /// Each property is assigned to itself so its setter pushes the stored value onto the now
    /// existing skin. Scale is reapplied after SetParent and also reapplies Direction, so the
    /// mirrored localScale holds under the new parent.
    /// </summary>
    protected virtual void UpdateState()
    {
        Direction = Direction;
        Layer = Layer;
        SortOrder = SortOrder;
        Visible = Visible;
        IsUnderMask = IsUnderMask;
        
        m_Skin.transform.SetParent(m_Parent);
        
        Scale = Scale;
        m_Skin.transform.localPosition = Vector3.zero;
        
        m_Skin.SetActive(m_Visible);
        
        UpdateSkin();
    }

    /// <summary>
    /// Does nothing until both the skin and its binder exist; SkinLoadComplete catches up through
    /// UpdateState.
    /// </summary>
    public void UpdateSkin()
    {
        if (m_Skin == null || m_Binder == null)
            return;
        
        ResetAllSkinParts();
        
        if (m_SkinPartLoaders.Count > 0)
        {
            for (int i = 0, length = m_SkinPartLoaders.Count; i < length; i++)
            {
                Model<RiskerModel, RiskerModelEvent>.Instance.StopLoadSkinPart(
                    m_SkinPartLoaders[i].id, PartLoadCompleteHandler);
            }
            m_SkinPartLoaders.Clear();
            m_CacheSkins.Clear();
        }
        
        // Base skins whose key also appears in OverlySkins are skipped, and values of 0 or below
        // mean no skin in that slot.
        foreach (var pair in Vo.Skins)
        {
            if (!Vo.OverlySkins.ContainsKey(pair.Key))
            {
                if (pair.Value> 0)
                {
                    var lo = SkinConfigLO.Get(pair.Value);
                    if (lo.Parts != null && lo.Parts.Count > 0)
                    {
                        if (IsHeadSkin(lo.Type))
                        {
                            ShowSkinPart(lo.Parts);
                        }
                    }
                }
            }
        }
        
        // Overlay skins are processed after the base skins.
        foreach (var pair in Vo.OverlySkins)
        {
            if (pair.Value> 0)
            {
                var lo = SkinConfigLO.Get(pair.Value);
                if (lo.Parts != null && lo.Parts.Count > 0)
                {
                    if (IsHeadSkin(lo.Type))
                    {
                        ShowSkinPart(lo.Parts);
                    }
                }
            }
        }
        
        // The head renderer is tinted with the actor's skin color on every rebuild.
        UpdateSpritePartColor(m_Binder.Head, Vo.SkinColor);
    }
    
    /// <summary>
    /// Cached sprites are applied synchronously. Uncached parts are recorded as pending before the
    /// load starts, so UpdateSkin can cancel them.
    /// </summary>
    private void ShowSkinPart(List<int> parts)
    {
        for (int i = 0, length = parts.Count; i < length; i++)
        {
            var lo = SkinPartConfigLO.Get(parts[i]);
            var cacheVo = Model<RiskerModel, RiskerModelEvent>.Instance.GetCacheSkinPart(lo.id);
            if (cacheVo != null)
            {
                PartLoadCompleteHandler(lo, cacheVo);
            }
            else
            {
                m_SkinPartLoaders.Add(lo);
                Model<RiskerModel, RiskerModelEvent>.Instance.LoadSkinPart(lo, false, PartLoadCompleteHandler);
            }
        }
    }
    
    /// <summary>
    /// Runs for both cached and loaded parts; removing the config ends its pending state before the
    /// sprite is applied by part type.
    /// </summary>
    private void PartLoadCompleteHandler(SkinPartConfigLO lo, SkinCacheVo cacheVo)
    {
        if (m_SkinPartLoaders.Contains(lo))
        {
            m_SkinPartLoaders.Remove(lo);
        }
                    
        UpdateSkinPart(lo.Type, cacheVo);
    }
    
    /// <summary>
    /// Hides every part type the model lists, so parts absent from the new skin data do not keep
    /// old sprites.
    /// </summary>
    private void ResetAllSkinParts()
    {
        var skinParts = Model<RiskerModel, RiskerModelEvent>.Instance.SkinPartEnums;
        if (skinParts != null && skinParts.Count > 0)
        {
            for (int i = 0, length = skinParts.Count; i < length; i++)
            {
                UpdateSkinPart(skinParts[i], null);
            }
        }
    }

    /// <summary>
    /// Part types without a case here are ignored.
    /// </summary>
    public void UpdateSkinPart(SkinPartType type, SkinCacheVo cacheVo)
    {
        switch (type)
        {
            case SkinPartType.Mouth:
                UpdateSpritePart(m_Binder.Mouth, cacheVo);
                break;
            case SkinPartType.Eyes:
                UpdateSpritePart(m_Binder.Eyes, cacheVo);
                break;
            case SkinPartType.Brow:
                UpdateSpritePart(m_Binder.Brow, cacheVo);
                break;
            case SkinPartType.Headwear:
                UpdateSpritePart(m_Binder.Headwear, cacheVo);
                break;
            case SkinPartType.HairFront:
                UpdateSpritePart(m_Binder.HairFront, cacheVo);
                break;
            case SkinPartType.HairBack:
                UpdateSpritePart(m_Binder.HairBack, cacheVo);
                break;
        }
    }
    
    /// <summary>
    /// A null cache entry hides the renderer. Otherwise the sprite is reassigned only when it
    /// differs, and the renderer is shown.
    /// </summary>
    private void UpdateSpritePart(SpriteRenderer render, SkinCacheVo cacheVo)
    {
        if (cacheVo != null)
        {
            if (render.sprite != cacheVo.Sprite)
                render.sprite = cacheVo.Sprite;
            render.enabled = true;
        }
        else
        {
            render.enabled = false;
        }
    }

    private void UpdateSpritePartColor(SpriteRenderer render, Color color)
    {
        if (render != null)
        {
            render.color = color;
        }
    }

    /// <summary>
    /// Only these five skin types count as head skins; every other type, Mouth included, returns
    /// false.
    /// </summary>
    private bool IsHeadSkin(SkinType type)
    {
        switch (type)
        {
            case SkinType.HairFront:
            case SkinType.HairBack:
            case SkinType.Headwear:
            case SkinType.Brow:
            case SkinType.Eyes:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Right-facing directions keep a positive x scale and left-facing ones mirror it. Example:
    /// Scale 2 with LeftDown gives (-2, 2, 2). The value is stored even before the skin exists.
    /// </summary>
    public virtual DirectionType Direction
    {
        set
        {
            m_DirectionType = value;
            if (m_Skin != null)
            {
                switch (m_DirectionType)
                {
                    case DirectionType.RightDown:
                    case DirectionType.RightUp:
                        m_Skin.transform.localScale = new Vector3(Scale, Scale, Scale);
                        break;
                    case DirectionType.LeftUp:
                    case DirectionType.LeftDown:
                        m_Skin.transform.localScale = new Vector3(-Scale, Scale, Scale);
                        break;
                }
                m_Skin.transform.localPosition = Vector3.zero;
            }
        }
        get => m_DirectionType;
    }

    /// <summary>
    /// Scale is applied through the Direction setter so the mirror sign is kept.
    /// </summary>
    public virtual float Scale
    {
        set
        {
            m_Scale = value;
            Direction = Direction;
        }
        get => m_Scale;
    }

    public bool Visible
    {
        set
        {
            m_Visible = value;
            if (m_Skin != null)
            {
                m_Skin.SetActive(m_Visible);
            }
        }
        get => m_Visible;
    }

    /// <summary>
    /// Layer and sort order are pushed to every child of the skin.
    /// </summary>
    public virtual int Layer
    {
        set
        {
            m_Layer = value;
            if (m_Skin != null)
            {
                GameObjectUtils.SetAllChildLayer(m_Skin, m_Layer);
            }
        }
        get => m_Layer;
    }

    public virtual int SortOrder
    {
        set
        {
            m_SortOrder = value;
            if (m_Skin != null)
            {
                GameObjectUtils.SetSpriteAllChildSortingOrder(m_Skin, m_SortOrder);
            }
        }
        get => m_SortOrder;
    }
    
    public bool IsUnderMask
    {
        set
        {
            m_IsUnderMask = value;
            if (m_Skin != null)
            {
                GameObjectUtils.SetAllChildIsUnderMask(m_Skin, m_IsUnderMask);
            }
        }
        get => m_IsUnderMask;
    }

    private ResidentSkinVo Vo
    {
        // Read through the actor on each access, so UpdateSkin always uses the actor's current
        // skin data.
        get => m_Actor.GetSkinVo<ResidentSkinVo>();
    }
    
    public GameObject DisplayObject
    {
        get => m_Skin;
    }
    
    public virtual void Impl()
    {
        
    }
    
    /// <summary>
    /// Cancels an unfinished prefab load and parks the skin under the cache transform, inactive
    /// with a reset transform, but keeps it in m_Skin so the next Init reuses it. Setting Scale to
    /// 1 also reapplies Direction.
    /// </summary>
    public virtual void Recover()
    {
        if (m_LoaderId > 0)
        {
            Singleton<GameResMgr>.Instance.RemoveLoader(m_LoaderId);
            m_LoaderId = 0;
        }

        if (m_Skin != null)
        {
            m_Skin.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
            m_Skin.layer = 10;
            m_Skin.transform.localScale = Vector3.one;
            m_Skin.transform.localPosition = Vector3.zero;
            m_Skin.SetActive(false);
        }

        IsUnderMask = false;
        Scale = 1;
        
        m_Parent = null;
        m_Actor = null;
    }

}
