/*
 * Holds an actor's skin GameObject and keeps its direction, scale, visibility, layer, sorting and
 * mask settings so they can be set before or after the model exists. Init takes a cached object
 * from the subclass or starts an async prefab load; either path ends in UpdateState, which
 * re-applies every stored setting through its setter, parents the skin and then calls the subclass
 * UpdateSkin. Setters touch the GameObject only when it exists, so values set while loading are
 * applied later by UpdateState. Recover cancels a pending load, hands the object back through
 * RecoverSkinCache and resets state for reuse.
 */
using DG.Tweening;
using UnityEngine;

public abstract class BaseSkin<T> where T : SkinVo
{
    /// <summary>
    /// Actor皮肤实体
    /// 组成：底部比例 + 模型 + 标签
    /// </summary>
    protected GameObject m_Skin;

    /// <summary>
    /// 皮肤资源
    /// </summary>
    protected T m_SkinVo;

    /// <summary>
    /// 父类容器
    /// </summary>
    protected Transform m_Parent;

    /// <summary>
    /// 方向
    /// </summary>
    protected DirectionType m_DirectionType = DirectionType.RightDown;

    /// <summary>
    /// 尺寸
    /// </summary>
    protected float m_Scale = 1;

    /// <summary>
    /// 是否显示
    /// </summary>
    protected bool m_Visible = true;

    /// <summary>
    /// 层级
    /// </summary>
    protected int m_Layer = 10;

    /// <summary>
    /// sortLayerName
    /// </summary>
    protected string m_SortLayerName = "GameMap";

    /// <summary>
    /// 翻转值, 如果Actor数据表配置为反向, 则为-1, 否则为1
    /// 翻转只和尺寸配合使用
    /// </summary>
    protected float m_ReverseValue = 1.0f;

    /// <summary>
    /// 排序显示层级
    /// </summary>
    protected int m_SortingOrder = 0;

    /// <summary>
    /// 同一屏幕坐标是否能遮挡
    /// </summary>
    protected bool m_IsUnderMask = false;

    /// <summary>
    /// 是否灰显
    /// </summary>
    protected bool m_IsGray = false;

    /// <summary>
    /// 加载器Id; 0 表示无默认Id
    /// </summary>
    protected uint m_LoaderId = 0;

    /// <summary>
    /// 获取皮肤缓存
    /// </summary>
    protected abstract GameObject GetSkinCache();

    /// <summary>
    /// 回收实体皮肤缓存
    /// 因销毁比较频繁, 不能完全释放回收,以便重新利用
    /// </summary>
    protected abstract void RecoverSkinCache();

    /// <summary>
    /// 更新皮肤
    /// </summary>
    /// <param name="vo">如果带有参数, 一般为new SkinVo()的实例(如果是普通从数据源更新,则为null)</param>
    public abstract void UpdateSkin(SkinVo vo = null);

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="vo"></param>
    /// <param name="folder">预制体目标文件夹</param>
    /// <param name="parent">父节点</param>
    public virtual void Init(T vo, PrefabSubFolderName folder, Transform parent)
    {
        m_SkinVo = vo;
        m_Parent = parent;

        // Used as a factor on the x scale in Direction, so a reversed config mirrors the model
        // against its facing.
        m_ReverseValue = m_SkinVo.IsReverse ? -1 : 1;

        // An existing skin is kept when Init is called again; only a missing one is fetched from
        // the cache.
        if (m_Skin == null)
        {
            // 读取缓存
            m_Skin = GetSkinCache();
        }

        // The loader id stays nonzero until SkinLoadComplete runs, which lets Recover remove the
        // pending request.
        if (m_Skin == null)
        {
            // 加入模型加载队列, 异步加载完毕后再隐藏背景图与标签
            m_LoaderId = Singleton<GameResMgr>.Instance.GetPrefabAsync(m_SkinVo.PrefabName, folder, SkinLoadComplete);
        }
        else
        {
            // 绘制皮肤
            UpdateState();
        }
    }

    /// <summary>
    /// 加载皮肤完毕
    /// </summary>
    /// <param name="data"></param>
    protected virtual void SkinLoadComplete(object data, object[] args = null)
    {
        // Cleared first so Recover no longer tries to remove a finished loader.
        m_LoaderId = 0;
        // The loaded asset is instantiated, not used directly, so each skin gets its own object.
        m_Skin = GameObject.Instantiate(data as UnityEngine.Object) as GameObject;
        UpdateState();
    }

    protected virtual void UpdateState()
    {
        // Self-assignments push each stored value through its setter now that m_Skin exists;
        // values set while loading were only stored.
        Direction = Direction;
        Layer = Layer;
        SortLayerName = SortLayerName;
        SortingOrder = SortingOrder;
        Visible = Visible;
        IsUnderMask = IsUnderMask;

        // 位置偏移
        m_Skin.transform.SetParent(m_Parent);
        // Scale is re-applied after parenting, and its setter re-runs Direction so x sign and size
        // are set together.
        Scale = Scale;
        m_Skin.transform.localPosition = Vector3.zero;
        m_Skin.transform.localEulerAngles = Vector3.zero;

        // Subclass drawing runs last, after transform and display settings are in place.
        UpdateSkin();
    }

    /// <summary>
    /// 实现方向属性
    /// </summary>
    public virtual DirectionType Direction
    {
        get { return m_DirectionType; }
        set
        {
            m_DirectionType = value;
            if (m_Skin != null)
            {
                switch (m_DirectionType)
                {
                    case DirectionType.RightUp:
                    case DirectionType.RightDown:
                        // Example: Scale 1.5 with reverse -1 facing right gives x = -1.5; facing
                        // left gives x = 1.5.
                        m_Skin.transform.localScale = new Vector3(Scale * m_ReverseValue, Scale, Scale);
                        break;
                    case DirectionType.LeftUp:
                    case DirectionType.LeftDown:
                        m_Skin.transform.localScale = new Vector3(-Scale * m_ReverseValue, Scale, Scale);
                        break;
                }
                // 位置偏移
                m_Skin.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// 尺寸
    /// </summary>
    public virtual float Scale
    {
        get { return m_Scale; }
        set
        {
            m_Scale = value;
            // Scale has no transform code of its own; Direction's setter applies it.
            Direction = Direction;
        }
    }

    /// <summary>
    /// 是否显示
    /// </summary>
    public bool Visible
    {
        get { return m_Visible; }
        set
        {
            m_Visible = value;
            if (m_Skin != null)
            {
                m_Skin.SetActive(m_Visible);
            }
        }
    }

    /// <summary>
    /// 层级
    /// </summary>
    public virtual int Layer
    {
        get { return m_Layer; }
        set
        {
            m_Layer = value;
            if (m_Skin != null)
            {
                // The layer is applied to every child of the skin, not only its root.
                GameObjectUtils.SetAllChildLayer(m_Skin, m_Layer);
            }
        }
    }

    /// <summary>
    /// 层级名称
    /// </summary>
    public virtual string SortLayerName
    {
        get { return m_SortLayerName; }
        set
        {
            // The base setter only stores the value; nothing in this class reads it besides
            // UpdateState re-assigning it.
            m_SortLayerName = value;
        }
    }

    /// <summary>
    /// 同一屏幕坐标的深度
    /// </summary>
    public virtual int SortingOrder
    {
        get { return m_SortingOrder; }
        set
        {
            // Also only stored in this class; UpdateState re-assigns it through the setter.
            m_SortingOrder = value;
        }
    }

    /// <summary>
    /// 同一屏幕坐标是否能遮挡
    /// </summary>
    public bool IsUnderMask
    {
        get { return m_IsUnderMask; }
        set
        {
            m_IsUnderMask = value;
            if (m_Skin != null)
            {
                GameObjectUtils.SetAllChildIsUnderMask(m_Skin, m_IsUnderMask);
            }
        }
    }

    /// <summary>
    /// 是否灰显
    /// </summary>
    public virtual bool IsGray
    {
        get { return m_IsGray; }
        set
        {
            // Only stored in this class; Recover resets the field directly without going through
            // this setter.
            m_IsGray = value;
        }
    }

    /// <summary>
    /// 获取显示对象
    /// </summary>
    public GameObject DisplayObject
    {
        get { return m_Skin; }
    }

    /// <summary>
    /// 保留方法; 在某些情形下需要立即处理皮肤(比如用GM工具隐藏后显示):
    /// 需要等到LateUpdate以后
    /// </summary>
    public virtual void Impl()
    {
    }

    /// <summary>
    /// 移除外观
    /// </summary>
    public virtual void Recover()
    {
        // A nonzero id means a load is still pending; it is removed from GameResMgr before the
        // cache is handed back.
        if (m_LoaderId > 0)
        {
            Singleton<GameResMgr>.Instance.RemoveLoader(m_LoaderId);
            m_LoaderId = 0;
        }
        // The mask is reset through its setter while m_Skin is still held, before RecoverSkinCache
        // gives the object back.
        IsUnderMask = false;
        RecoverSkinCache();
        m_IsGray = false;
        m_ReverseValue = 1;
        // Reset after m_ReverseValue so Direction computes a neutral scale of 1 with no mirroring.
        Scale = 1;
        // Direction, visibility, layer and sorting values are not reset, so the next Init
        // re-applies them through UpdateState.
        m_Parent = null;
        m_SkinVo = null;
    }
}
