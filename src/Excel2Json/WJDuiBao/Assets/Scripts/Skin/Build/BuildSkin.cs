/// <summary>
/// 建筑换装
/// </summary>
public class BuildSkin : BaseSkin<SkinVo>, IPoolInstance
{
    /// <summary>
    /// Sprite renderer of the current skin object. It is looked up on each acquire or load and set
    /// to null on recovery, so each setter below checks it before writing.
    /// </summary>
    protected UnityEngine.SpriteRenderer m_Render;
    protected SpriteGrayFx m_GrayFx;
    /// <summary>
    /// The tint is stored here so it persists while no renderer exists; UpdateState pushes it onto
    /// the renderer once one is found.
    /// </summary>
    protected UnityEngine.Color m_OverlayColor = UnityEngine.Color.white;

    protected override UnityEngine.GameObject GetSkinCache()
    {
        // A pooled object is reused when one is available, and its renderer and gray effect are
        // cached so the property setters can reach them.
        var go = PrefabCacheManager.Instance.GetGameObject(m_SkinVo.PrefabName);
        if (go != null)
        {
            m_Render = go.GetComponent<UnityEngine.SpriteRenderer>();
            m_GrayFx = go.GetComponent<SpriteGrayFx>();
        }
        return go;
    }

    protected override void SkinLoadComplete(object data, object[] args = null)
    {
        m_Skin = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(data as UnityEngine.Object);
        m_Render = m_Skin.GetComponent<UnityEngine.SpriteRenderer>();
        m_GrayFx = m_Skin.GetComponent<SpriteGrayFx>();
        // This runs after the components are cached, so the stored color, sorting and gray state
        // reach the new renderer.
        UpdateState();
    }

    public override void UpdateSkin(SkinVo vo = null)
    {
    }

    protected override void UpdateState()
    {
        base.UpdateState();
        // Assigning each property to itself runs its setter again, which copies the value held in
        // the field onto the renderer or gray effect that is now present.
        OverlayColor = OverlayColor;
        SortingOrder = SortingOrder;
        SortLayerName = SortLayerName;
        SortingOrder = SortingOrder;
        IsGray = IsGray;
    }

    public virtual void UpdateRuleTile(UnityEngine.Vector2Int isoPosition)
    {

    }

    public UnityEngine.Color OverlayColor
    {
        get
        {
            return m_OverlayColor;
        }
        set
        {
            m_OverlayColor = value;
            // With no renderer yet, the value is only stored; UpdateState applies it later.
            if (m_Render != null)
            {
                m_Render.color = m_OverlayColor;
            }
        }
    }

    public override string SortLayerName
    {
        set
        {
            m_SortLayerName = value;
            if (m_Render != null)
            {
                m_Render.sortingLayerName = SortLayerName;
            }
        }
    }

    public override int SortingOrder
    {
        get
        {
            return m_SortingOrder;
        }
        set
        {
            m_SortingOrder = value;
            if (m_Render != null)
            {
                m_Render.sortingOrder = m_SortingOrder;
            }
        }
    }

    public override bool IsGray
    {
        get
        {
            return m_IsGray;
        }
        set
        {
            m_IsGray = value;
            if (m_GrayFx != null)
            {
                m_GrayFx.enabled = m_IsGray;
            }
        }
    }

    protected override void RecoverSkinCache()
    {
        // The renderer is reset while its reference is still held, so a later reuse of this pooled
        // object starts from the defaults.
        if (m_Render != null)
        {
            //默认地图层级
            m_Render.sortingLayerName = "GameMap";
            m_Render.sortingOrder = 0;
            m_Render = null;
        }

        if (m_Skin != null)
        {
            // Before going back to the pool, the object is reparented under the cache transform,
            // given layer 10, unit scale and zero local position, then deactivated.
            m_Skin.transform.SetParent(GameResMgr.Instance.CacheTransform);
            m_Skin.layer = 10;
            m_Skin.transform.localScale = UnityEngine.Vector3.one;
            m_Skin.transform.localPosition = UnityEngine.Vector3.zero;
            m_Skin.SetActive(false);
            PrefabCacheManager.Instance.RecoverGameObject(m_SkinVo.PrefabName, m_Skin);
            m_Skin = null;
        }
        if (m_GrayFx != null)
        {
            m_GrayFx.enabled = false;
            m_GrayFx = null;
        }
    }

    /// <summary>
    /// 朝向
    /// </summary>
    public override DirectionType Direction
    {
        get
        {
            return m_DirectionType;
        }
        set
        {
            m_DirectionType = value;
            if (m_Skin != null)
            {
                // Left-facing directions show the sprite unflipped and right-facing ones flip it
                // on X, and both apply Scale uniformly. Any other value leaves flip and scale
                // unchanged, but the local position is still reset.
                switch (m_DirectionType)
                {
                    case DirectionType.LeftDown:
                    case DirectionType.LeftTop:
                        m_Render.flipX = false;
                        m_Skin.transform.localScale = new UnityEngine.Vector3(Scale, Scale, Scale);
                        break;

                    case DirectionType.RightDown:
                    case DirectionType.RightTop:
                        m_Render.flipX = true;
                        m_Skin.transform.localScale = new UnityEngine.Vector3(Scale, Scale, Scale);
                        break;
                }
                m_Skin.transform.localPosition = UnityEngine.Vector3.zero;
            }
        }
    }

    public override void Recover()
    {
        // These go through the setters, so a renderer that is still held also gets white and order
        // 0 before base.Recover runs.
        OverlayColor = UnityEngine.Color.white;
        SortingOrder = 0;
        base.Recover();
    }
}
