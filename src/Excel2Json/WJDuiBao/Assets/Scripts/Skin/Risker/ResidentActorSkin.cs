/*
 * Dresses a resident character. A body prefab is instantiated, and its ResidentSkinBinder exposes
 * one sprite renderer per body part. UpdateSkin fills those renderers from skin configs: cached
 * part sprites go on at once, and the rest load through the RiskerModel. Actions pass through
 * ActorProUtils.GetRiskerAction with the action state and weapon type, and are stored with their
 * callback until an ActorActionHandler exists. The skin can carry another map unit by reparenting
 * it under the binder's aid container. The carried id survives a skin reload because UpdateState
 * carries it again. Recover stops pending part loads and clears action and carry state.
 */
using System;
using System.Collections.Generic;

using Anima2D;

using UnityEngine;

using Actor;

/// <summary>
/// 居民角色换装
/// </summary>
public class ResidentActorSkin : BaseSkin<ResidentSkinVo>, IActorSkin
{
    protected ResidentSkinBinder m_Binder;

    /// <summary>
    /// Id of the carried unit, 0 when none; any positive value counts as carrying.
    /// </summary>
    private long m_CarryActorId;

    protected ActorActionHandler m_ActionHandler;

    protected float m_SpeedRate;

    protected ActionType m_Action;
    protected Action<object[]> m_ActionCallback;
    protected object[] m_ActionCallbackArgs;

    protected ActionStateType m_ActionState;

    /// <summary>
    /// Part configs whose loads are still in progress. Entries leave on completion, and the
    /// remaining ones are stopped in UpdateSkin and Recover.
    /// </summary>
    protected List<SkinPartConfigLO> m_SkinPartLoaders = new List<SkinPartConfigLO>();




    /// <summary>
    /// Always returns null, so this class never gets its object from this method.
    /// </summary>
    protected override UnityEngine.GameObject GetSkinCache()
    {
        //居民缓存已读
        return null;
    }

    protected override void SkinLoadComplete(object data, object[] args = null)
    {
        // Clears the loader id, since this load has finished.
        m_LoaderId = 0;
        m_Skin = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(data as UnityEngine.Object);
        m_Binder = m_Skin.GetComponent<ResidentSkinBinder>();
        m_ActionHandler = m_Skin.AddComponent<ActorActionHandler>();
        m_ActionHandler.Init();
        // The queued action is mapped the same way PlayAction maps it. It is played with any
        // callback stored before the load finished, then UpdateState applies speed, sorting and
        // carry state.
        ActionType toAction = ActorProUtils.GetRiskerAction(ActionState, m_Action, m_SkinVo.WeaponType);
        m_ActionHandler.PlayAction(toAction, m_ActionCallback, m_ActionCallbackArgs);
        UpdateState();
    }

    #region IActorSkin

    public UnityEngine.GameObject ShootPointGo
    {
        get
        {
            if (m_Binder != null)
            {
                return m_Binder.ShootPoint;
            }
            return null;
        }
    }

    public UnityEngine.GameObject BulletGo
    {
        get
        {
            if (m_Binder != null)
            {
                return m_Binder.Bullet;
            }
            return null;
        }
    }

    /// <summary>
    /// 载入单位
    /// </summary>
    public void CarryActor(long id)
    {
        // The id is kept even when the binder is missing, so UpdateState can attach the unit once
        // the skin is ready.
        m_CarryActorId = id;

        if (m_Binder != null)
        {
            IUnit actor = Singleton<MapManager>.Instance.GetUnit(m_CarryActorId);
            if (actor != null)
            {
                // The carried unit is marked rescued, set idle and turned to this skin's
                // direction. Its HP bar is hidden, and it is parented under the aid container with
                // zero rotation at local z -1, so it draws in front of the carrier.
                actor.IsRescued = true;
                actor.PlayAction(ActionType.Idle);
                actor.Direction = Direction;
      
                actor.HpParser.Type = HpBarType.AlwaysHide;
                actor.DisplayObject.transform.SetParent(m_Binder.AidContainer.transform);
                actor.Rotation = UnityEngine.Vector3.zero;
                actor.DisplayObject.transform.localPosition = new UnityEngine.Vector3(0, 0, -1);
            }
        }
    }

    /// <summary>
    /// 卸载单位
    /// </summary>
    public void StopCarryActor(bool isResetTarget = true)
    {
        // Nothing happens unless a unit is carried; the id is cleared even when the unit is no
        // longer found.
        if (m_CarryActorId > 0)
        {
            IUnit actor = Singleton<MapManager>.Instance.GetUnit(m_CarryActorId);
            if (actor != null)
            {
                // The rotation is cleared before the unit is handed back to MapManager.AddUnit.
                actor.DisplayObject.transform.eulerAngles = Vector3.zero;
                Singleton<MapManager>.Instance.AddUnit(actor, true);
                if (isResetTarget)
                {
                    // The carrier is found by m_SkinVo.Id, so the dropped unit takes the carrier's
                    // position and direction. With isResetTarget false, it keeps whatever position
                    // it has.
                    IUnit carrier = Singleton<MapManager>.Instance.GetUnit(m_SkinVo.Id);
                    if (carrier != null)
                    {
                        actor.Position = carrier.Position;
                        actor.Direction = carrier.Direction;
                    }
                }
            }
            m_CarryActorId = 0;
        }
    }

    /// <summary>
    /// 是否载有单位
    /// </summary>
    /// <returns></returns>
    public bool IsCarryingActor()
    {
        return m_CarryActorId > 0;
    }

    protected override void RecoverSkinCache()
    {
        // Handler callbacks are cleared first, then the binder's renderers go back to layer
        // GameMap, order 0.
        ClearActionHandler();
        if (m_Binder != null)
        {
            m_Binder.SetSortLayerName("GameMap");
            m_Binder.SetSortingOrder(0);
        }

        // The object is hidden under the cache transform with layer 10 and a reset transform.
        // m_Skin and m_Binder still refer to it, and nothing is passed to PrefabCacheManager here.
        if (m_Skin != null)
        {
            m_Skin.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
            m_Skin.layer = 10;
            m_Skin.transform.localScale = UnityEngine.Vector3.one;
            m_Skin.transform.localPosition = UnityEngine.Vector3.zero;
            m_Skin.SetActive(false);
        }
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="action"></param>
    public virtual void PlayAction(ActionType action)
    {
        m_Action = action;
        PlayAction(action, null, null);
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="action"></param>
    public virtual void PlayAction(ActionType action, Action<object[]> triggerHandler, params object[] args)
    {
        m_Action = action;
        // The stored action is the one asked for, while the played action depends on ActionState
        // and the weapon type as well. The same request can therefore play differently for two
        // weapons.
        ActionType toAction = ActorProUtils.GetRiskerAction(ActionState, action, m_SkinVo.WeaponType);

        if (m_ActionHandler != null)
        {
            m_ActionHandler.PlayAction(toAction, triggerHandler, args);
            return;
        }

        // Before the skin loads, only the callback is stored here. m_Action, set above, supplies
        // the action that SkinLoadComplete maps and plays.
        m_ActionCallback = triggerHandler;
        m_ActionCallbackArgs = args;
    }

    public virtual void ClearActionHandler()
    {
        if (m_ActionHandler != null)
        {
            m_ActionHandler.ClearHandler();
        }
    }

    public ActionType Action
    {
        get
        {
            if (m_ActionHandler != null)
            {
                return m_ActionHandler.ActionType;
            }
            return ActionType.Idle;
        }
    }

    public virtual ActionStateType ActionState
    {
        get
        {
            return m_ActionState;
        }
        set
        {
            m_ActionState = value;
        }
    }

    public float SpeedRate
    {
        get
        {
            return m_SpeedRate;
        }
        set
        {
            m_SpeedRate = value;
            if (m_ActionHandler != null)
            {
                m_ActionHandler.SpeedRate = value;
            }
        }
    }

    #endregion

    protected override void UpdateState()
    {
        if (m_ActionHandler != null)
        {
            // The handler is re-enabled because Recover disables it without removing it.
            m_ActionHandler.enabled = true;
            m_ActionHandler.SpeedRate = SpeedRate;
        }
        base.UpdateState();
        // Attaches again a unit carried before the skin was ready or reloaded.
        if (m_CarryActorId > 0)
        {
            CarryActor(m_CarryActorId);
        }
    }

    public override void UpdateSkin(SkinVo vo = null)
    {
        // Does nothing until both the skin object and its binder exist.
        if (m_Skin == null || m_Binder == null)
        {
            return;
        }
        // All parts are hidden first, so any part type that no config names ends up disabled.
        ResetAllSkinParts();
        if (vo != null)
        {
            // A passed vo replaces the stored one; null keeps the current vo.
            m_SkinVo = vo as ResidentSkinVo;
        }

        // The skin color goes on every skin-tinted renderer before any part sprites are set.
        UpdateSpritePartColor(m_Binder.SpriteSkinColorList, m_SkinVo.SkinColor);

        // Loads started by a previous call are stopped with this handler and forgotten before new
        // ones begin.
        if (m_SkinPartLoaders.Count > 0)
        {
            for (int i = 0, iCnt = m_SkinPartLoaders.Count; i < iCnt; i++)
            {
                Model<RiskerModel, RiskerModelEvent>.Instance.StopLoadSkinPart(m_SkinPartLoaders[i].id, PartLoadCompleteHandler);
            }
            m_SkinPartLoaders.Clear();
        }

        //先穿上通用换装
        var skinsEumerator = Vo.Skins.GetEnumerator();
        while (skinsEumerator.MoveNext())
        {
            // A key that also appears in OverlySkins is skipped here, because the loop below
            // dresses that slot. Example: if both dictionaries hold key K, only the OverlySkins id
            // for K is used.
            if (Vo.OverlySkins.ContainsKey(skinsEumerator.Current.Key))
            {
                continue;
            }

            // An id of 0 or below means nothing is worn in that slot.
            if (skinsEumerator.Current.Value > 0)
            {
                var config = SkinConfigLO.Get(skinsEumerator.Current.Value);
                if (config.Parts != null && config.Parts.Count > 0)
                {
                    ShowSkinPart(config.Parts);
                }
            }
        }
        // Dispose releases the enumerator after the manual MoveNext loop.
        skinsEumerator.Dispose();

        //再穿上互斥的换装
        var overlySkinsEumerator = Vo.OverlySkins.GetEnumerator();
        while (overlySkinsEumerator.MoveNext())
        {
            // The same rule applies: only positive ids with a non-empty part list are shown.
            if (overlySkinsEumerator.Current.Value > 0)
            {
                var config = SkinConfigLO.Get(overlySkinsEumerator.Current.Value);
                if (config.Parts != null && config.Parts.Count > 0)
                {
                    ShowSkinPart(config.Parts);
                }
            }
        }
        overlySkinsEumerator.Dispose();
    }

    private void ShowSkinPart(List<int> parts)
    {
        for (int j = 0, jCnt = parts.Count; j < jCnt; j++)
        {
            var partLo = SkinPartConfigLO.Get(parts[j]);

            // A cached part is applied at once. Otherwise it is added to the pending list and
            // loaded, and the same handler applies it when the load completes.
            var cache = Model<RiskerModel, RiskerModelEvent>.Instance.GetCacheSkinPart(partLo.id);
            if (cache != null)
            {
                PartLoadCompleteHandler(partLo, cache);
            } else
            {
                m_SkinPartLoaders.Add(partLo);
                Model<RiskerModel, RiskerModelEvent>.Instance.LoadSkinPart(partLo, false, PartLoadCompleteHandler);
            }
        }
    }

    private void PartLoadCompleteHandler(SkinPartConfigLO lo, SkinCacheVo cacheVo)
    {
        // The entry is removed first so the pending list holds only unfinished loads; the part is
        // applied in both cases.
        if (m_SkinPartLoaders.Contains(lo))
        {
            m_SkinPartLoaders.Remove(lo);
        }
        UpdateSkinPart(lo.Type, cacheVo);
    }

    public override string SortLayerName
    {
        set
        {
            m_SortLayerName = value;
            // Forwarded to the binder so its renderers follow. Only the setter is overridden, and
            // the getter comes from the base.
            if (m_Binder != null)
            {
                m_Binder.SetSortLayerName(m_SortLayerName);
            }
        }
    }

    public override int SortingOrder
    {
        set
        {
            m_SortingOrder = value;
            if (m_Binder != null)
            {
                m_Binder.SetSortingOrder(m_SortingOrder);
            }
        }
    }

    private void ResetAllSkinParts()
    {
        // The list of part types comes from the RiskerModel; a null or empty list resets nothing.
        var enums = Model<RiskerModel, RiskerModelEvent>.Instance.SkinPartEnums;
        if (enums != null && enums.Count > 0)
        {
            for (int i = 0, iCnt = enums.Count; i < iCnt; i++)
            {
                // Passing null disables the renderer for each known part type.
                UpdateSkinPart(enums[i], null);
            }
        }
    }

    public void UpdateSkinPart(SkinPartType type, SkinCacheVo cacheVo)
    {
        // Maps each part type to its binder renderer; types without a case here are ignored.
        switch (type)
        {
            case SkinPartType.RArmCoat:
                UpdateSpritePart(m_Binder.RArmCoat, cacheVo);
                break;
            case SkinPartType.LArmCoat:
                UpdateSpritePart(m_Binder.LArmCoat, cacheVo);
                break;
            case SkinPartType.Coat:
                UpdateSpritePart(m_Binder.Coat, cacheVo);
                break;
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
                UpdateSpritePart(m_Binder.HeadWear, cacheVo);
                break;
            case SkinPartType.HairFront:
                UpdateSpritePart(m_Binder.HairFront, cacheVo);
                break;
            case SkinPartType.HairBack:
                UpdateSpritePart(m_Binder.HairBack, cacheVo);
                break;
            case SkinPartType.RWeapon:
                UpdateSpritePart(m_Binder.RWeapon, cacheVo);
                break;
            case SkinPartType.LWeapon:
                UpdateSpritePart(m_Binder.LWeapon, cacheVo);
                break;
        }
    }

    private void UpdateSpritePart(SpriteRenderer render, SkinCacheVo cacheVo)
    {
        if (cacheVo != null)
        {
            // The sprite is reassigned only when it differs. Sorting is copied each time so the
            // part matches the skin's current layer and order.
            if (render.sprite != cacheVo.Sprite)
            {
                render.sprite = cacheVo.Sprite;
            }
            render.sortingLayerName = SortLayerName;
            render.sortingOrder = SortingOrder;
            render.enabled = true;
        }
        else
        {
            // A null cache entry hides the part.
            render.enabled = false;
        }
    }

    /// <summary>
    /// Mesh version of UpdateSpritePart: the spriteMesh is set on the instance, while sorting and
    /// visibility are set on the skinned renderer.
    /// </summary>
    private void UpdateMeshPart(SpriteMeshInstance meshInstance, SkinnedMeshRenderer render, SkinCacheVo cacheVo)
    {
        if (cacheVo != null)
        {
            if (meshInstance.spriteMesh != cacheVo.SpriteMesh)
            {
                meshInstance.spriteMesh = cacheVo.SpriteMesh;
            }
            render.sortingLayerName = SortLayerName;
            render.sortingOrder = SortingOrder;
            render.enabled = true;
        }
        else
        {
            render.enabled = false;
        }
    }

    private void UpdateSpritePartColor(List<SpriteRenderer> renders, Color color)
    {
        // Each renderer in the skin-color list gets the same tint and the current sorting layer
        // and order.
        if (renders != null && renders.Count > 0)
        {
            for (int i = 0, iCnt = renders.Count; i < iCnt; i++)
            {
                var render = renders[i];
                render.color = color;
                render.sortingLayerName = SortLayerName;
                render.sortingOrder = SortingOrder;
            }
        }
    }

    private ResidentSkinVo Vo
    {
        get
        {
            return m_SkinVo;
        }
    }

    public override void Impl()
    {
        // Resets the queued action to Idle.
        m_Action = ActionType.Idle;
    }

    public override void Recover()
    {
        // Pending part loads are stopped with this handler, and the list is emptied.
        if (m_SkinPartLoaders.Count > 0)
        {
            for (int i = 0, iCnt = m_SkinPartLoaders.Count; i < iCnt; i++)
            {
                Model<RiskerModel, RiskerModelEvent>.Instance.StopLoadSkinPart(m_SkinPartLoaders[i].id, PartLoadCompleteHandler);
            }
            m_SkinPartLoaders.Clear();
        }

        // Set through the property so the handler also gets 1; the handler is then disabled but
        // stays attached for reuse.
        SpeedRate = 1f;
        if (m_ActionHandler != null)
        {
            m_ActionHandler.enabled = false;
        }
        m_Action = ActionType.Idle;
        m_ActionState = ActionStateType.Idle;
        m_ActionCallback = null;
        m_ActionCallbackArgs = null;
        // The carry id is cleared directly; StopCarryActor is not called here.
        m_CarryActorId = 0;
        base.Recover();
    }
}
