using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake and Start run in the editor as well, so a building placed by hand
/// in a scene can pick up its direction and position from a DefaultBuildMono before play starts.
/// </summary>
[ExecuteInEditMode]
public class BuildProxy : MonoBehaviourEventListener<BuildUpdateType>, IComparable<IUnit>, IUnit, IPoolInstance, ILateUpdate, IMonoHandler
{
    /// <summary>
    /// Bottom-left tile of the footprint. It starts at zero, so assigning (0,0) to a fresh instance
    /// is treated as no change by the IsoPosition setter.
    /// </summary>
    protected Vector2Int m_IsoPosition = Vector2Int.zero;
    /// <summary>
    /// Footprint in tiles. It changes only through UpdateSize, and only once m_Lo is loaded.
    /// </summary>
    protected Vector2Int m_Size = Vector2Int.one;
    /// <summary>
    /// Layer default; UpdateInfo also puts the skin on 10, so the two agree until Layer is
    /// assigned.
    /// </summary>
    protected int m_Layer = 10;
    /// <summary>
    /// Result of the last UpdateValidState or SetInvalid. Road and entry queries return null or the
    /// input position while it is false.
    /// </summary>
    protected bool m_IsValid;
    /// <summary>
    /// Footprint rectangle cached from IsoPosition and m_Size. It is refreshed only by
    /// UpdateOccupationRect, so it goes stale if either changes without that call.
    /// </summary>
    protected RectInt m_OccupationRect;
    /// <summary>
    /// Ids of actors currently inside, kept unique by Entry. Dismantle walks it to reset those
    /// actors.
    /// </summary>
    protected List<long> m_ActorStore = new List<long>();
    /// <summary>
    /// Live item stacks keyed by item id. UpdateStoreCache mirrors them into m_Vo.Store.
    /// </summary>
    protected Dictionary<int, ItemVoData> m_Store = new Dictionary<int, ItemVoData>();
    protected Transform m_SkinContainer;
    protected BuildSkin m_Skin;
    protected GameObject m_DisableGo;
    protected Transform m_AffectAreaContainer;
    protected Transform m_CoolTimeContainer;
    protected BuildVo m_Vo;
    protected Map.BuildConfigLO m_Lo;
    protected bool m_IsShowAffectArea;
    protected bool m_IsShowAttackArea;
    protected float m_PathDistance;

    protected IJobParser m_JobParser;
    protected BuildWorkHandler m_WorkHandler;
    protected UnitColliderHandler m_ColliderHandler;
    protected BuildCoolTimeHandler m_CoolTimeHandler;
    protected bool m_IsCoolTimeRunning;
    protected BuildHpParser m_HpParser;
    protected bool m_RangeEnabled;
    protected RangeHandler m_ViewRangeHandler;
    protected RangeHandler m_AttackRangeHandler;
    /// <summary>
    /// Handle of the pending attack timer from the shared TimerHeap; 0 means no timer is scheduled.
    /// </summary>
    protected uint m_AttackCoolTimeId;
    protected bool m_IsSelect;
    protected SpriteRenderer m_SelectRender;
    protected RangePainter m_AttackRangePainter;

    /// <summary>
    /// Resolves child objects by name. Any of them may be missing, and later code checks
    /// m_DisableGo for null before using it.
    /// </summary>
    public void Awake() {
        m_SkinContainer = transform.Find("TextureContainer");
        var trsTemp = transform.Find("DisableRender");
        // The disable marker starts hidden; UpdateValidState shows it only for buildings that need
        // a road and have none.
        if (trsTemp != null) {
            m_DisableGo = trsTemp.gameObject;
            m_DisableGo.SetActive(false);
        }

        // Created only here, so once SetInvalid or Recover nulls it, Entry and Exit stop reaching
        // a work handler until the component is created again.
        if (m_WorkHandler == null) {
            m_WorkHandler = new BuildWorkHandler();
            m_WorkHandler.Init(gameObject.transform.Find("WorkersContainer"));
        }

        if (m_AffectAreaContainer == null) {
            m_AffectAreaContainer = transform.Find("AffectAreaContainer");
        }

        if (m_CoolTimeContainer == null) {
            m_CoolTimeContainer = transform.Find("CoolTimeContainer");
        }
    }

    /// <summary>
    /// Picks up editor-placed values when a DefaultBuildMono is present. Direction only sticks once
    /// a skin exists, and UpdateSize ignores the size until m_Lo is loaded, so on a bare object
    /// only the position takes effect.
    /// </summary>
    public void Start() {
        var editInitor = GetComponent<DefaultBuildMono>();
        if (editInitor != null) {
            Direction = editInitor.Direction;
            IsoPosition = new Vector2Int(editInitor.IsoPosition.x, editInitor.IsoPosition.y);
            UpdateSize(editInitor.Size.x, editInitor.Size.y);
        }
    }

    /// <summary>
    /// Reloads everything from vo, which is kept by reference so later setters write back into it.
    /// The order matters. Direction is set after the new skin exists because its setter needs
    /// m_Skin. UpdateSize runs before UpdateOccupationRect, which reads m_Size. UpdateValidState
    /// runs last because it scans the ring around that rectangle. Preview mode skips store,
    /// collider, hp bar and range setup and only lifts the skin's sorting order.
    /// </summary>
    public void UpdateInfo(BuildVo vo, bool isPreview = false) {
        m_Vo = vo;

        IsoPosition = vo.IsoPosition;

        // Config is fetched again only when the base id changes, so refreshing the same building
        // reuses the cached entry.
        if (m_Lo == null || m_Lo.id != vo.BaseId) {
            m_Lo = Map.BuildConfigLO.Get(vo.BaseId);
        }
        name = m_Lo.Name + "_Id:" + vo.Id;

        // Any previous skin goes back to the pool before a new one is taken, because a refreshed
        // building may change type, for example to or from a wall.
        if (m_Skin != null) {
            PoolManager.Instance.Recover(m_Skin);
            m_Skin = null;
        }

        switch (m_Lo.Type) {
            case BuildType.Wall:
                m_Skin = PoolManager.Instance.Impl<WallSkin>();
                break;
            default:
                m_Skin = PoolManager.Instance.Impl<BuildSkin>();
                break;
        }
        var skinVo = new SkinVo {
            PrefabName = m_Lo.PrefabName,
        };
        m_Skin.Init(skinVo, PrefabSubFolderName.Builds, m_SkinContainer);
        m_Skin.Layer = 10;
        m_Skin.SortLayerName = "GameMap";
        Direction = vo.Direction;
        UpdateSize(m_Lo.Width, m_Lo.Height);
        UpdateOccupationRect();
        UpdateValidState();
        if (!isPreview) {
            InitStore();
            RefreshFinalPro();
            UpdateBattleCareInfoState();
            UpdateRangeHandlers();
        } else {
            if (m_Skin != null) {
                m_Skin.SortingOrder = 2;
            }
        }
    }

    /// <summary>
    /// Records an actor entering. A duplicate id is not stored twice, but the work handler is still
    /// told each time.
    /// </summary>
    public void Entry(long id)
    {
        if (!m_ActorStore.Contains(id))
        {
            m_ActorStore.Add(id);
        }
        if (m_WorkHandler != null)
        {
            m_WorkHandler.AddWorker(id);
        }
    }

    /// <summary>
    /// List.Remove drops the first match, which is the only one because Entry keeps ids unique.
    /// </summary>
    public void Exit(long id)
    {
        if (m_ActorStore.Contains(id))
        {
            m_ActorStore.Remove(id);
        }

        if (m_WorkHandler != null)
        {
            m_WorkHandler.RemoveWorker(id);
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later Entry and Exit changes and must not
    /// iterate it while those run.
    /// </summary>
    public List<long> EntryList
    {
        get
        {
            return m_ActorStore;
        }
    }


    /// <summary>
    /// 等距地图格坐标
    /// IsoPosition为左下角的坐标
    /// </summary>
    /// <value></value>
    public Vector2Int IsoPosition
    {
        get
        {
            return m_IsoPosition;
        }
        set
        {
            // A distance of zero means the same tile, so the setter returns without moving the
            // transform or touching the skin and vo.
            if(Vector2Int.Distance(m_IsoPosition, value) <= 0)
            {
                return;
            }
            m_IsoPosition = value;
            // The world position gets its depth corrected for the footprint size. The result goes
            // to the collider handler when one exists, since that handler owns positioning;
            // otherwise it goes straight to the transform.
            var worldPosition = IsometricUtils.GetWorldPosition(m_IsoPosition, true);
            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Position = IsometricUtils.FixBuildPositionZ(worldPosition, m_Size);
            }
            else
            {
                transform.position = IsometricUtils.FixBuildPositionZ(worldPosition, m_Size);
            }

            if (m_Skin != null)
            {
                // The skin's rule tiles depend on the tile position, so they are refreshed on
                // every move.
                m_Skin.UpdateRuleTile(m_IsoPosition);
            }

            if (m_Vo != null) {
                m_Vo.IsoPosition = m_IsoPosition;
            }
        }
    }

    /// <summary>
    /// The getter derives the position from the tile through MapManager rather than reading the
    /// transform, so it reflects IsoPosition even after the setter has moved the object elsewhere.
    /// </summary>
    public Vector3 Position {
        get {
            return MapManager.Instance.GetWorldPosition(IsoPosition);
        }
        set
        {
            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Position = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    /// <summary>
    /// Without a collider handler the getter returns Vector3.one rather than the transform's local
    /// position, while the setter still writes to the transform.
    /// </summary>
    public Vector3 LocalPosition {
        get {
            if (m_ColliderHandler != null)
            {
                return m_ColliderHandler.Position;
            }
            return Vector3.one;
        }

        set{
            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Position = value;
            }
            else
            {
                transform.localPosition = value;
            }
        }
    }

    /// <summary>
    /// Same split as LocalPosition: the getter returns Vector3.one when no collider handler exists,
    /// and the setter falls back to the transform's euler angles.
    /// </summary>
    public virtual Vector3 Rotation {
        get {
            if (m_ColliderHandler != null)
            {
                return m_ColliderHandler.Rotation;
            }
            return Vector3.one;
        }

        set{
            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Rotation = value;
            }
            else
            {
                transform.eulerAngles = value;
            }
        }
    }

    /// <summary>
    /// Must be called after IsoPosition or the size changes. Road scans, entry checks and footprint
    /// queries read only this cached rectangle.
    /// </summary>
    public void UpdateOccupationRect()
    {
        m_OccupationRect.x = this.IsoPosition.x;
        m_OccupationRect.y = this.IsoPosition.y;
        m_OccupationRect.width = m_Size.x;
        m_OccupationRect.height = m_Size.y;
    }

    /// <summary>
    /// Ignored while m_Lo is null, which is the case in Start before UpdateInfo has run.
    /// </summary>
    private void UpdateSize(int width, int height)
    {
        if (m_Lo != null)
        {
            m_Size.x = width;
            m_Size.y = height;
        }
    }

    /// <summary>
    /// 更新可用状态
    /// </summary>
    public void UpdateValidState()
    {
        // Fences skip the whole check, so their m_IsValid keeps whatever value it had before.
        switch (m_Lo.Type)
        {
            case BuildType.Fence:
            {
                return;
            }
        }
        // Only the bottom-left tile decides the lock tint and the Unknown check. For example, a
        // 2x2 building whose corner sits on an unlocked tile is tinted white even if its other
        // tiles are locked.
        var tile = Model<MapModel, MapModelEventType>.Instance.GetTile(IsoPosition.x, IsoPosition.y);
        if (tile.PartType == MapPartType.Unlocked)
        {
            m_Skin.OverlayColor = Color.white;
        }
        else
        {
            m_Skin.OverlayColor = MapType.LockBuildColor;
        }
        // A building on an Unknown tile is hidden and marked invalid before any road check.
        if(tile.PartType == MapPartType.Unknown)
        {
            m_IsValid = false;
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        // A building that needs no road is valid as soon as its tile is known.
        if(m_Lo.IsConnectRoad == false)
        {
            m_IsValid = true;
            if(m_DisableGo != null) {
                m_DisableGo.SetActive(false);
            }
            return;
        }

        var isFind = false;
        // Scans the one-tile ring around the footprint, skipping corners and interior, for a Road
        // tile. For a 2x2 building at (5,5), OccupationRect(1) gives x=4, y=4, w=3, h=3, so
        // minX=4, maxX=7, minY=4, maxY=7. The cells checked are x in {4,7} with y in {5,6}, and y
        // in {4,7} with x in {5,6}: the eight tiles that share an edge with the building.
        var occupationRect = OccupationRect(1);
        int minX = occupationRect.x;
        int maxX = occupationRect.x + occupationRect.width;
        int minY = occupationRect.y;
        int maxY = occupationRect.y + occupationRect.height;
        for (int x = minX; x <= maxX; x++)
        {
            for (int y = minY; y <= maxY; y++)
            {
                //四角
                if (x == minX && y == minY) continue;
                if (x == minX && y == maxY) continue;
                if (x == maxX && y == minY) continue;
                if (x == maxX && y == maxY) continue;
                //不是外圈
                if (x != minX && x != maxX && y != minY && y != maxY) continue;

                var tileTemp = Model<MapModel, MapModelEventType>.Instance.GetTile(x, y);
                if(tileTemp != null && tileTemp.RuleType == TileRuleType.Road)
                {
                    isFind = true;
                    // This break leaves only the inner loop; the outer loop keeps scanning, but
                    // isFind stays true, so the result is the same.
                    break;
                }
            }
        }
        m_IsValid = isFind;
        if(m_DisableGo != null) {
            m_DisableGo.SetActive(m_IsValid == false);
        }
    }

    /// <summary>
    /// Walls and fences get no collider and no hp bar. Other types get a collider tagged as a map
    /// building under their vo id, created once and then repositioned and enabled on each refresh.
    /// </summary>
    private void UpdateBattleCareInfoState() {
        switch (m_Lo.Type) {
            case BuildType.Wall:
            case BuildType.Fence:
                break;
            default:
            {
                if (m_ColliderHandler == null) {
                    m_ColliderHandler = MapUtils.AddUnitCollider(gameObject, m_Vo.Id, TagType.MapBuild, 0.2f, 0.15f);
                }
                m_ColliderHandler.Position = Position;
                m_ColliderHandler.Enabled = true;
                // The hp parser is taken from the pool once but re-initialised every time, so a
                // second UpdateInfo rebinds it to the current transform and colour.
                if (m_HpParser == null) {
                    m_HpParser = PoolManager.Instance.Impl<BuildHpParser>();
                }
                m_HpParser.Init(this, HpBarType.UnFlush, transform, new Vector3(-0.188f, 0f, -0.011f), MapType.FriendForceHpColor);
                break;
            }
        }
    }

    public int Level {
        get {
            return m_Vo.Level;
        }

        set {
            m_Vo.Level = value;
        }
    }

    protected void RefreshFinalPro() {

    }

    /// <summary>
    /// A Rally point watches a tile-shaped view area sized by the model's rally size; towers watch
    /// a sphere sized from AtkRange. Each branch disables and clears the other handler so only one
    /// range feeds RangeTargetUpdateHandler. Other types skip both handlers, and they stay null
    /// unless created earlier.
    /// </summary>
    protected void UpdateRangeHandlers()
    {
        switch (m_Lo.Type)
        {
            case BuildType.Rally:
                InitRangeHandler();
                m_AttackRangeHandler.Enabled = false;
                m_AttackRangeHandler.Clear(true);
                m_ViewRangeHandler.Enabled = true;
                m_ViewRangeHandler.InitTileCollider(this, RangeType.View, Model<BuildModel, BuildModelEventType>.Instance.GetRallyAffectSize(),
                    MapType.RangeCareTags, ForceType.Enemy);
                m_ViewRangeHandler.AddEventListener(RangeEventType.Update, RangeTargetUpdateHandler);
                break;
            case BuildType.ArrowTower:
            case BuildType.GunTower:
            case BuildType.CannonTower:
            {
                InitRangeHandler();
                m_ViewRangeHandler.Enabled = false;
                m_ViewRangeHandler.Clear(true);
                m_AttackRangeHandler.Enabled = true;
                // The radius is AtkRange scaled by 0.4 with a (0, 0.15) offset, the same numbers
                // IsShowAttackArea uses to draw the circle, so the drawn range matches the
                // detection range.
                m_AttackRangeHandler.InitSphereCollider(this, RangeType.Attack, new Vector2(0, 0.15f), m_Vo.ProVo.AtkRange * 0.4f
                , MapType.RangeCareTags, ForceType.Enemy);
                m_AttackRangeHandler.AddEventListener(RangeEventType.Update, RangeTargetUpdateHandler);
                break;
            }
        }
    }

    /// <summary>
    /// True exactly for the types that get range handlers in UpdateRangeHandlers.
    /// </summary>
    public bool isCareUnitRemove
    {
        get
        {
            switch (m_Lo.Type)
            {
                case BuildType.Rally:
                case BuildType.ArrowTower:
                case BuildType.GunTower:
                case BuildType.CannonTower:
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Both handlers are created lazily as child objects at this building's local origin, so they
    /// follow its transform.
    /// </summary>
    protected void InitRangeHandler()
    {
        if (m_ViewRangeHandler == null)
        {
            var gameObjTemp = new GameObject();
            gameObjTemp.name = "ViewRange";
            m_ViewRangeHandler = gameObjTemp.AddComponent<RangeHandler>();
            gameObjTemp.transform.SetParent(transform);
            gameObjTemp.transform.localPosition = Vector3.zero;
        }
        if (m_AttackRangeHandler == null)
        {
            var gameObjTemp = new GameObject();
            gameObjTemp.name = "AttackRange";
            m_AttackRangeHandler = gameObjTemp.AddComponent<RangeHandler>();
            gameObjTemp.transform.SetParent(transform);
            gameObjTemp.transform.localPosition = Vector3.zero;
        }
    }
    /// <summary>
    /// Destroy removes only the RangeHandler component, not the "AttackRange" child object, and
    /// InitRangeHandler will create a fresh child next time.
    /// </summary>
    protected void ClearAttackRange()
    {
        if(m_AttackRangeHandler != null)
        {
            m_AttackRangeHandler.Clear(true);
            Destroy(m_AttackRangeHandler);
            m_AttackRangeHandler = null;
        }
    }
    /// <summary>
    /// Runs whenever the set of targets in range changes. If a cooldown value is pending and no
    /// timer exists, it schedules the attack after that many units of time. With no cooldown, a
    /// defense building attacks straight away through the same done handler that the timer would
    /// call.
    /// </summary>
    protected void RangeTargetUpdateHandler(IEventListener<RangeEventType> listener, object args)
    {
        // m_Vo.CooldownTime has two roles. The attack path stores AtkSpeed in it as a delay, while
        // SetCoolTime stores an absolute end timestamp there, which is read back as EndTime.
        if(m_Vo.CooldownTime > 0) {
            //开始
            if (m_AttackCoolTimeId <= 0)
            {
                m_AttackCoolTimeId = TimerHeap.Instance.CallLater(m_Vo.CooldownTime, AttackCoolTimeDoneHandler);
            }
        } else {
            if (UnitType == global::UnitType.DefenseBuild) {
                AttackCoolTimeDoneHandler();
            }
        }
    }

    /// <summary>
    /// Also false once the building is dead or being dismantled, even if road access is still
    /// present.
    /// </summary>
    public bool IsValid {
        get {
            return this.m_IsValid && m_Vo.IsDead == false && m_Vo.IsDismantling == false;
        }
    }
    /// <summary>
    /// Buildings take no battle slot: the getter is fixed at -1 and the setter does nothing.
    /// </summary>
    public int BattleIndex {
        get {
            return -1;
        }
        set {
        }
    }

    /// <summary>
    /// RectInt is a struct, so callers get a copy and cannot change the cached rectangle through
    /// it.
    /// </summary>
    public RectInt OccupationRect()
    {
        return m_OccupationRect;
    }

    /// <summary>
    /// 占格子的边界膨胀一圈，格子为RectInt
    /// </summary>
    /// <param name="offset"></param>
    /// <returns></returns>
    public RectInt OccupationRect(int offset)
    {
        // Moves the origin back by offset but grows the size by offset only once. The ring scans
        // therefore treat x + width and y + height as inclusive upper bounds to reach the far
        // side.
        return new RectInt(this.m_OccupationRect.x - offset, this.m_OccupationRect.y - offset, m_OccupationRect.width + offset, m_OccupationRect.height + offset);
    }

    /// <summary>
    /// Widens the rect once more because RectInt.Contains excludes the max edge. For a 2x2 at (5,5)
    /// this gives x=4, y=4, w=4, h=4, which accepts tiles 4 to 7 on both axes: the footprint plus
    /// its full one-tile ring, corners included.
    /// </summary>
    public bool IsPrepareEntry(Vector3 targetPosition)
    {
        var targetIsoPosition = MapManager.Instance.GetIsoPosition(targetPosition);
        var rectTemp = OccupationRect(1);
        rectTemp.width += 1;
        rectTemp.height += 1;
        return rectTemp.Contains(targetIsoPosition);
    }

    public DirectionType Direction {
        get {
            // Without a skin the getter reports RightDown, and the setter drops the value and
            // leaves vo unchanged, so direction only persists after UpdateInfo has created a skin.
            if (m_Skin != null)
            {
                return m_Skin.Direction;
            }
            return DirectionType.RightDown;
        }
        set {
            if (m_Skin != null)
            {
                m_Skin.Direction = value;
                if(m_Vo != null) {
                    m_Vo.Direction = value;
                }
            }
        }
    }

    public float Scale {
        get;

        set;
    }

    /// <summary>
    /// 按回收距离由近到远排序返回对于建筑四面有效道路的移动轨迹（可能为空）
    /// </summary>
    /// <param name="startPosition"></param>
    /// <returns></returns>
    public List<Vector3> FindPath(Vector3 startPosition, bool isSmooth = true, bool isOffset = true) {
        var validRoadIsoPositionList = GetValidRoadIsoPositionList();
        if(validRoadIsoPositionList == null) return null;

        List<Vector3> pathList = null;
        while (validRoadIsoPositionList.Count > 0) {
            var nearIndex = GetNearValidRoadIndex(validRoadIsoPositionList, MapManager.Instance.GetIsoPosition(startPosition));
            if (nearIndex < 0) break;

            var endIsoPosition = validRoadIsoPositionList[nearIndex];
            pathList = MapManager.Instance.FindPath(startPosition, endIsoPosition, isSmooth, isOffset);
            if (pathList != null)
                break;

            // The candidate list is built fresh for each call, so removing from it here changes
            // nothing else.
            validRoadIsoPositionList.RemoveAt(nearIndex);
        }

        return pathList;
    }

    /// <summary>
    /// Linear nearest search. Ties keep the earlier index, and -1 comes back only when no distance
    /// is under the 99999 starting bound.
    /// </summary>
    private int GetNearValidRoadIndex(List<Vector2Int> list, Vector2Int nowIsoPosition) {
        int nearIndex = -1;
        float nearDis = 99999;
        for (int i = 0, len = list.Count; i < len; i++) {
            var roadIsoPosition = list[i];
            var disTemp = Vector2Int.Distance(roadIsoPosition, nowIsoPosition);
            if (disTemp < nearDis) {
                nearIndex = i;
                nearDis = disTemp;
            }
        }
        return nearIndex;
    }

    /// <summary>
    /// Picks the nearest ring road tile, with ties keeping the first found. When the building is
    /// invalid or has no adjacent road, it falls back to MapManager's nearest road search from the
    /// given position.
    /// </summary>
    public Vector2Int GetNearExitIsoPosition(Vector3 position) {
        var validRoadIsoPositionList = GetValidRoadIsoPositionList();
        if (validRoadIsoPositionList != null) {
            bool isFirst = true;
            var nowIsoPosition = MapManager.Instance.GetIsoPosition(position);
            Vector2Int endIsoPosition = Vector2Int.zero;

            for (int i = 0, len = validRoadIsoPositionList.Count; i < len; i++) {
                var validIsoPosition = validRoadIsoPositionList[i];
                if (isFirst) {
                    endIsoPosition = validIsoPosition;
                    isFirst = false;
                } else if(Vector2Int.Distance(nowIsoPosition, validIsoPosition) <
                     Vector2Int.Distance(nowIsoPosition, endIsoPosition))
                {
                    endIsoPosition = validIsoPosition;
                }
            }
            return endIsoPosition;
        }

        return MapManager.Instance.GetNearValidRoadIsoPosition(position, false);
    }

    /// <summary>
    /// Same ring scan as UpdateValidState, but it collects every road tile instead of stopping at
    /// the first. It returns null rather than an empty list when none is found, and null when the
    /// building is invalid.
    /// </summary>
    public List<Vector2Int> GetValidRoadIsoPositionList()
    {
        if (!m_IsValid) {
            return null;
        }
        List<Vector2Int> resultList = null;
        var occupationRect = OccupationRect(1);
        int minX = occupationRect.x;
        int maxX = occupationRect.x + occupationRect.width;
        int minY = occupationRect.y;
        int maxY = occupationRect.y + occupationRect.height;
        for (int x = minX; x <= maxX; x++)
        {
            for (int y = minY; y <= maxY; y++)
            {
                //四角
                if (x == minX && y == minY) continue;
                if (x == minX && y == maxY) continue;
                if (x == maxX && y == minY) continue;
                if (x == maxX && y == maxY) continue;
                //不是外圈
                if (x != minX && x != maxX && y != minY && y != maxY) continue;

                var tileTemp = Model<MapModel, MapModelEventType>.Instance.GetTile(x, y);
                if(tileTemp != null && tileTemp.RuleType == TileRuleType.Road)
                {
                    if (resultList == null)
                        resultList = new List<Vector2Int>();
                    resultList.Add(new Vector2Int(x, y));
                }
            }
        }
        return resultList;
    }

    /// <summary>
    /// Snaps the target to the nearest tile inside the footprint and returns that tile's world
    /// position. The loops here are half-open, unlike the ring scans. For a 2x2 at (5,5) and a
    /// target on tile (9,5), the candidates are (5,5), (5,6), (6,5) and (6,6), and (6,5) wins at
    /// distance 3. A target already inside returns its own tile.
    /// </summary>
    public Vector3 GetNearEntryPosition(Vector3 targetPosition)
    {
        if (!m_IsValid) {
            return targetPosition;
        }
        bool isNors = false;
        var targetIsoPosition = MapManager.Instance.GetIsoPosition(targetPosition);
        Vector2Int resultIsoPosition = targetIsoPosition;

        var occupationRect = OccupationRect();
        int minX = occupationRect.x;
        int maxX = occupationRect.x + occupationRect.width;
        int minY = occupationRect.y;
        int maxY = occupationRect.y + occupationRect.height;

        for (int x = minX; x<maxX; x++)
        {
            for (int y = minY; y < maxY; y++)
            {
                // The first footprint cell seeds the result, so the comparison always has a tile
                // inside the building to measure against.
                if (isNors == false)
                {
                    isNors = true;
                    resultIsoPosition = new Vector2Int(x, y);
                }
                else {
                    var curIsoPosition = new Vector2Int(x, y);
                    if(Vector2Int.Distance(curIsoPosition, targetIsoPosition) < Vector2Int.Distance(resultIsoPosition, targetIsoPosition))
                    {
                        resultIsoPosition = curIsoPosition;
                    }
                }
            }
        }

        return MapManager.Instance.GetWorldPosition(resultIsoPosition);
    }

    public BuildVo Vo
    {
        get{
            return m_Vo;
        }
    }

    public BaseVo BaseUnitVo
    {
        get{
            return m_Vo;
        }
    }

    /// <summary>
    /// Config name followed by the vo id as text. Two buildings with the same config differ only by
    /// id.
    /// </summary>
    public string KeyCode
    {
        get
        {
            return Name + Id;
        }
    }

    public long Id {
        get {
            return m_Vo.Id;
        }
    }

    /// <summary>
    /// Applied while dismantling; it keeps the skin's colour and halves its alpha.
    /// </summary>
    static readonly Color DismantlingColor = new Color(1, 1, 1, 0.5f);
    /// <summary>
    /// Reads and writes the skin directly, so it needs a skin from UpdateInfo.
    /// </summary>
    public Color OverlayColor {
        get{
            return m_Skin.OverlayColor;
        }
        set {
            m_Skin.OverlayColor = value;
        }
    }
    public void UpdateRuleTile() {
        if(m_Skin != null) {
            m_Skin.UpdateRuleTile(m_IsoPosition);
        }
    }

    static readonly Vector3 SelectRenderOffset = new Vector3(0, 0.1f, 0);

    /// <summary>
    /// Selecting lifts the skin's sorting order to 2 and borrows the one shared selection sprite
    /// from BuildModel, parenting it slightly above this building. Deselecting hands that sprite
    /// back and drops the reference, so only the building last selected holds it.
    /// </summary>
    public bool IsSelectBuild {
        get {
            return m_IsSelect;
        }

        set {
            m_IsSelect = value;
            m_Skin.SortingOrder = m_IsSelect ? 2 : 0;
            if (m_IsSelect)
            {
                if (m_SelectRender == null)
                {
                    m_SelectRender = Model<BuildModel, BuildModelEventType>.Instance.GetSelectRender();
                }
                m_SelectRender.color = Color.white;
                m_SelectRender.gameObject.SetActive(true);
                m_SelectRender.transform.SetParent(m_AffectAreaContainer);
                m_SelectRender.transform.localPosition = SelectRenderOffset;
            }
            else
            {
                Model<BuildModel, BuildModelEventType>.Instance.RecoverSelectRender(m_SelectRender);
                m_SelectRender = null;
            }
        }
    }

    public Color SelectRenderOverlyColor
    {
        get
        {
            if (m_SelectRender != null)
            {
                return m_SelectRender.color;
            }
            return Color.white;
        }

        set
        {
            if (m_SelectRender != null)
            {
                m_SelectRender.color = value;
            }
        }
    }

    static readonly Vector3 RewardPopOffset = new Vector3(0, 0.5f, 0);

    /// <summary>
    /// 显示周围受到影响的
    /// </summary>
    public bool IsShowAffectArea {
        get {
            return m_IsShowAffectArea;
        }

        set {
            // The early return matters: Recover sets this to false, and without the check a
            // building that never showed the area would hide and reparent the renderer another
            // building is using.
            if (m_IsShowAffectArea == value)
            {
                return;
            }

            m_IsShowAffectArea = value;
            if (m_IsShowAffectArea)
            {
                int size = 0;
                switch (m_Lo.Type)
                {
                    case BuildType.Home:
                        size = Model<BuildModel, BuildModelEventType>.Instance.GetHomeAffectSize();
                        break;
                    case BuildType.Rally:
                        size = Model<BuildModel, BuildModelEventType>.Instance.GetRallyAffectSize();
                        break;
                    default:
                        break;
                }
                if (size > 0 && size < 99)
                {
                    var buildAreaRender = Model<BuildModel, BuildModelEventType>.Instance.BuildAreaRender;
                    buildAreaRender.Fill(size);
                    buildAreaRender.gameObject.SetActive(true);
                    buildAreaRender.transform.SetParent(m_AffectAreaContainer);
                    buildAreaRender.transform.localPosition = Vector3.zero;
                }
                else
                {
                    Model<BuildModel, BuildModelEventType>.Instance.BuildAreaRender.gameObject.SetActive(false);
                }
            }
            else
            {
                var containerObj = Model<BuildModel, BuildModelEventType>.Instance.BuildAreaRender;
                containerObj.gameObject.SetActive(false);
                containerObj.transform.SetParent(GameResMgr.Instance.CacheTransform);
            }
        }
    }

    /// <summary>
    /// 显示攻击范围
    /// </summary>
    public bool IsShowAttackArea {
        get {
            return m_IsShowAttackArea;
        }

        set {
            if(m_IsShowAttackArea == value) {
                return;
            }

            m_IsShowAttackArea = value;
            if (m_IsShowAttackArea)
            {
                switch (m_Lo.Type)
                {
                    case BuildType.ArrowTower:
                    case BuildType.GunTower:
                    case BuildType.CannonTower:
                        {
                            var rangePainter = Model<BuildModel, BuildModelEventType>.Instance.RangePainter;
                            rangePainter.DrawCircle(m_Vo.ProVo.AtkRange * 0.4f, new Vector2(0,0.15f), 0.05f);
                            rangePainter.gameObject.SetActive(true);
                            rangePainter.transform.SetParent(m_AffectAreaContainer);
                            rangePainter.transform.localPosition = Vector3.zero;
                            break;
                        }
                }
            }
            else
            {
                var containerObj = Model<BuildModel, BuildModelEventType>.Instance.RangePainter;
                containerObj.gameObject.SetActive(false);
                containerObj.transform.SetParent(GameResMgr.Instance.CacheTransform);
            }
        }
    }

    public Map.BuildConfigLO Lo {
        get {
            return m_Lo;
        }
    }

    public float PathDistance {
        get {
            return m_PathDistance;
        }
        set {
            m_PathDistance = value;
        }
    }

    /// <summary>
    /// Rebuilds m_Store from the vo. Entries with zero or negative amount are skipped. Each kept
    /// ItemVo is wrapped, stamped with this building's id and registered with the item cache.
    /// Skipped entries stay in m_Vo.Store until the next UpdateStoreCache rewrites it.
    /// </summary>
    public void InitStore() {
        m_Store.Clear();
        if(m_Vo.Store != null && m_Vo.Store.Count > 0) {
            var enumerator = m_Vo.Store.GetEnumerator();
            while (enumerator.MoveNext()) {
                //没个生成对应的data
                if (enumerator.Current.Value.Amount > 0) {
                    var dataTemp = new ItemVoData();
                    dataTemp.Vo = enumerator.Current.Value;
                    dataTemp.Vo.FromBuild = Id;
                    m_Store.Add(enumerator.Current.Key, dataTemp);
                    Model<ItemModel, BaseModelEvent>.Instance.AddItemCache(dataTemp, this);
                }

            }
            enumerator.Dispose();
        }
    }

    public Dictionary<int, ItemVoData> Store {
        get {
            return m_Store;
        }
    }
    /// <summary>
    /// 存放道具的容量
    /// </summary>
    /// <returns></returns>
    public bool HasStoreCapacity()
    {
        // True for any config with a positive capacity. Current contents are not compared here.
        return m_Lo.Capacity > 0;
    }

    public int StoreCapacityMax {
        get {
            return m_Lo.Capacity;
        }
    }

    /// <summary>
    /// Only a Produce job with a task set has a meaningful value: the amount held of that task's
    /// output item. Every other case reports 0.
    /// </summary>
    public int StoreCapacity {
        get {
            if (m_JobParser != null && m_JobParser.GetJobType() == JobType.Produce) {
                if (m_Vo.JobTask > 0) {
                    var produceLo = Actor.ProduceConfigLO.Get(m_Vo.JobTask);
                    if (produceLo != null) {
                        return GetItemAmount(produceLo.ProduceItem);
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Picks a random stack whose config level is within minLevel and maxLevel inclusive, by
    /// shuffling the matches and taking the first. It returns null when the store is empty or
    /// nothing matches.
    /// </summary>
    public ItemVoData GetAnyItem(int minLevel = 0, int maxLevel = 99)
    {
        if (m_Store.Count > 0)
        {
            var resultList = new List<ItemVoData>();
            var storeEnumerator = m_Store.GetEnumerator();
            while (storeEnumerator.MoveNext())
            {
                if (storeEnumerator.Current.Value.Lo.Level >= minLevel)
                {
                    if(storeEnumerator.Current.Value.Lo.Level <= maxLevel)
                    {
                        resultList.Add(storeEnumerator.Current.Value);
                    }
                }
            }
            storeEnumerator.Dispose();
            if (resultList.Count > 0)
            {
                RandomUtils.Shuffle(resultList);
                return resultList[0];
            }
        }
        return null;
    }

    /// <summary>
    /// Merging into an existing id only adds the amount. The incoming object is not kept, and the
    /// vo and item cache are not updated because the stored ItemVo is the same instance they
    /// already hold. A new id is stamped, stored, mirrored to the vo and registered with the item
    /// cache.
    /// </summary>
    public void AddItemToStore(ItemVoData item)
    {
        if(item != null && item.Vo.Amount <= 0)
        {
            return ;
        }
        if (m_Store.ContainsKey(item.Id))
        {
            m_Store[item.Id].Vo.Amount += item.Vo.Amount;
        }
        else
        {
            item.Vo.FromBuild = Id;
            m_Store.Add(item.Id, item);
            UpdateStoreCache();
            Model<ItemModel, BaseModelEvent>.Instance.AddItemCache(item, this);
        }

        // Raises both the building's own listener event and the model-wide event carrying this id;
        // after that the job parser re-evaluates its state.
        DispatchEvent(BuildUpdateType.CapacityUpdate);
        Model<BuildModel, BuildModelEventType>.Instance.DispatchEvent(BuildModelEventType.CapacityUpdate, Vo.Id);

        if (m_JobParser != null)
        {
            m_JobParser.UpdateJobState();
        }
    }

    public void PopReward(RewardPopArgs popArgs)
    {
        RewardPopManager.Instance.PlayPop(popArgs, Position + RewardPopOffset);
    }

    /// <summary>
    /// Subtracts the amount. A stack that reaches zero or below is removed, mirrored to the vo and
    /// unregistered from the item cache. Only the building-level CapacityUpdate is raised here. An
    /// unknown id does nothing at all.
    /// </summary>
    public void RemoveItemFromStore(int id, int amount)
    {
        if(m_Store.ContainsKey(id))
        {
            var newVo = m_Store[id];
            newVo.Vo.Amount -= amount;
            if(newVo.Vo.Amount <= 0)
            {
                m_Store.Remove(id);
                UpdateStoreCache();
                Model<ItemModel, BaseModelEvent>.Instance.RemoveItemCache(newVo, this);
            }

            DispatchEvent(BuildUpdateType.CapacityUpdate);
            if (m_JobParser != null)
            {
                m_JobParser.UpdateJobState();
            }
        }
    }

    /// <summary>
    /// False for unknown ids; otherwise true when the held amount is at least the requested amount.
    /// </summary>
    public bool HasItem(int id, int amount)
    {
        return m_Store.ContainsKey(id) && (m_Store[id].Vo.Amount >= amount);
    }

    public ItemVoData GetItem(int id)
    {
        if (m_Store.ContainsKey(id))
        {
            return m_Store[id];
        }
        return null;
    }

    public int GetItemAmount(int id)
    {
        if (m_Store.ContainsKey(id))
        {
            return m_Store[id].Vo.Amount;
        }
        return 0;
    }

    /// <summary>
    /// Rewrites m_Vo.Store from m_Store. Values are the same ItemVo instances, so later amount
    /// edits through m_Store are visible in the vo without another call.
    /// </summary>
    protected virtual void UpdateStoreCache() {
        if(m_Store != null) {
            if(m_Vo.Store == null) {
                m_Vo.Store = new Dictionary<int, ItemVo>();
            }
            m_Vo.Store.Clear();
            var enumerator = m_Store.GetEnumerator();
            while(enumerator.MoveNext()) {
                m_Vo.Store.Add(enumerator.Current.Key, enumerator.Current.Value.Vo);
            }
            enumerator.Dispose();
        }
    }

    /// <summary>
    /// 启动工作解析器
    /// </summary>
    public virtual void InitJobParser()
    {
        if(m_CoolTimeHandler == null)
        {
            m_CoolTimeHandler = PoolManager.Instance.Impl<BuildCoolTimeHandler>();
            m_CoolTimeContainer.gameObject.SetActive(true);
            m_CoolTimeHandler.Init(this, m_CoolTimeContainer);
        }

        //拆除状态
        if (m_Vo.IsDismantling)
        {
            SetInvalid();
            StartCoolTime();
            OverlayColor = DismantlingColor;
        }
        else
        {
            if (m_Lo.Produces != null && m_Lo.Produces.Count > 0)
            {
                m_JobParser = Model<JobModel, BaseModelEvent>.Instance.GetParser(JobType.Produce);
            }
            else {
                switch (m_Lo.Type)
                {
                    case BuildType.Hotel:
                        m_JobParser = Model<JobModel, BaseModelEvent>.Instance.GetParser(JobType.Visitor);
                        break;
                    case BuildType.Cave:
                        m_JobParser = Model<JobModel, BaseModelEvent>.Instance.GetParser(JobType.Cave);
                        break;
                }
            }
            
            // Init gets this building so the parser can call back into store and job methods.
            if(m_JobParser != null)
            {
                m_JobParser.Init(this);
            }
        }
    }

    /// <summary>
    /// These job calls forward to the parser and do nothing when the building has no job parser.
    /// </summary>
    public void TakeJob(long actorId)
    {
        if(m_JobParser != null)
        {
            m_JobParser.TakeJob(actorId);
        }
    }

    /// <summary>
    /// 放弃工作
    /// </summary>
    public void AbandonJob(long actorId)
    {
        if (m_JobParser != null)
        {
            m_JobParser.AbandonJob(actorId);
        }
    }

    /// <summary>
    /// 是否还有有效的工作
    /// </summary>
    /// <returns></returns>
    public bool HasAnyValidJob(long actorId)
    {
        return m_JobParser != null && m_JobParser.HasAnyValidJob(actorId);
    }

    public JobType JobType
    {
        get
        {
            if (m_JobParser != null)
            {
                return m_JobParser.GetJobType();
            }
            return JobType.Null;
        }
    }
    //开始做事了
    public void ExecuteJobTask(long actorId)
    {
        if(m_JobParser != null)
        {
            m_JobParser.ExecuteJobTask(actorId);
        }
    }
    /// <summary>
    /// 设置建筑的工作，住宿，招商，酒店的工作，需要通过UI界面来设置,生产，采集
    /// </summary>
    public void SetJobTask(int id)
    {
        if (m_JobParser != null)
        {
            m_JobParser.SetJobTask(id);
        }
    }

    public void ClearJobTask()
    {
        if (m_JobParser != null)
        {
            m_JobParser.ClearJobTask();
        }
    }

    /// <summary>
    /// The parser goes back to the pool, so nothing may keep using it after this call.
    /// </summary>
    public void RemoveJobParser()
    {
        if (m_JobParser != null) {
            PoolManager.Instance.Recover(m_JobParser);
            m_JobParser = null;
        }
    }

    /// <summary>
    /// The first bound worker stands for the building's worker, with 0 meaning none. Setting a
    /// positive id replaces only the first entry; setting 0 or less clears the whole list,
    /// including any extra workers added through AddBindWorker.
    /// </summary>
    public long BindWorker {
        get {
            if (m_Vo.BindWorkers.Count > 0) {
                return m_Vo.BindWorkers[0];
            }
            return 0;
        }

        set {
            if (value > 0) {
                if (m_Vo.BindWorkers.Count > 0) {
                    m_Vo.BindWorkers[0] = value;
                } else {
                    m_Vo.BindWorkers.Add(value);
                }
            } else {
                m_Vo.BindWorkers.Clear();
            }
            DispatchEvent(BuildUpdateType.BindWorkerUpdate);
        }
    }

    /// <summary>
    /// The event fires only when the list actually changes, so repeated adds of the same id are
    /// silent.
    /// </summary>
    public void AddBindWorker(long id) {
        if (!m_Vo.BindWorkers.Contains(id)) {
            m_Vo.BindWorkers.Add(id);
            DispatchEvent(BuildUpdateType.BindWorkerUpdate);
        }
    }

    public void RemoveBindWorker(long id) {
        if (m_Vo.BindWorkers.Contains(id)) {
            m_Vo.BindWorkers.Remove(id);
            DispatchEvent(BuildUpdateType.BindWorkerUpdate);
        }
    }

    /// <summary>
    /// 建筑AI更新
    /// </summary>
    public void UpdateAi() {
    }

    public List<long> BindWorkers {
        get {
            return m_Vo.BindWorkers;
        }
    }

    /// <summary>
    /// The getter reads Vo while the setter writes m_Vo; both refer to the same object. Only the
    /// setter raises ExportUpdate.
    /// </summary>
    public bool IsExport {
        get {
            return Vo.IsExport;
        }
        set {
            m_Vo.IsExport = value;
            DispatchEvent(BuildUpdateType.ExportUpdate);
        }
    }

    #region IUnit接口
    /// <summary>
    /// Orders by PathDistance ascending, so sorting a list of units puts the shortest path first.
    /// Equal distances compare as 0.
    /// </summary>
    public int CompareTo(IUnit other) {
        if (PathDistance > other.PathDistance) {
            return 1;
        }
        if (PathDistance < other.PathDistance)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// The name comes from config; assignments are ignored.
    /// </summary>
    public string Name {
        get {
            return m_Lo.Name;
        }

        set {

        }
    }
    public GameObject DisplayObject
    {
        get{
            return this.gameObject;
        }
    }
    public virtual bool ColliderHandlerEnabled {
        get {
            return m_ColliderHandler != null && m_ColliderHandler.Enabled;
        }

        set {
            if (m_ColliderHandler != null) {
                m_ColliderHandler.Enabled = value;
            }
        }
    }

    public HpParserRect HpParser {
        get {
            return m_HpParser;
        }
    }
    #endregion
    public void PlayAction(ActionType action) {

    }

    public void PlayAction(ActionType action, System.Action<object[]> triggerHandler, params object[] args) {

    }

    public void PlayDeadThenRecover() {

    }

    #region IWareUnit接口
    public RangeHandler ViewRangeHandler
    {
        get{
            return m_ViewRangeHandler;
        }
    }

    public RangeHandler AttackRangeHandler {
        get {
            return m_AttackRangeHandler;
        }
    }

    /// <summary>
    /// Returns null for range types other than Attack and View, and also while the requested
    /// handler has not been created.
    /// </summary>
    public RangeHandler GetRangeHandler(RangeType type) {
        switch (type) {
            case RangeType.Attack:
            return m_AttackRangeHandler;
            case RangeType.View:
            return m_ViewRangeHandler;
        }
        return null;
    }

    /// <summary>
    /// The setter writes straight into the attack handler, so it requires UpdateRangeHandlers to
    /// have created one; that happens only for Rally and towers.
    /// </summary>
    public bool RangeEnabled
    {
        get{
            return m_RangeEnabled;
        }

        set{
            m_RangeEnabled = value;
            m_AttackRangeHandler.Enabled =  m_RangeEnabled;
        }
    }

    public virtual ForceType ForceType {
        get {
            return ForceType.Friend;
        }
    }

    /// <summary>
    /// Recruit counts as the center building; a defense building is one of the three tower types.
    /// Only DefenseBuild attacks immediately in RangeTargetUpdateHandler.
    /// </summary>
    public virtual UnitType UnitType {
        get {
            switch (m_Lo.Type) {
                case BuildType.Recruit:
                return UnitType.CenterBuild;
                case BuildType.ArrowTower:
                case BuildType.GunTower:
                case BuildType.CannonTower:
                return UnitType.DefenseBuild;
                default:
                return UnitType.CommonBuild;
            }
        }
    }


    public virtual float AttackCooldown
    {
        get;
        set;
    }

    /// <summary>
    /// A pending cooldown blocks the shot. Otherwise AtkSpeed becomes the new cooldown and a bullet
    /// is chosen by tower type. Arrow and gun bullets get a (0, 0.2) fire offset and the cannon
    /// gets none. The bullet is parented under the map effect layer half a unit above the building.
    /// A positive SputterRange turns on splash. The timer is rescheduled even when no bullet type
    /// matches.
    /// </summary>
    public virtual void DoAttack(IUnit target) {
        if(m_Vo.CooldownTime > 0) {
            return;
        }

        m_Vo.CooldownTime = ProVo.AtkSpeed;
        BulletMono bulletMono = null;
        var newPosition = Vector3.zero;
        switch (m_Lo.Type) {
            case BuildType.ArrowTower:
                bulletMono = Singleton<BattleManager>.Instance.GetBulletMono(BulletType.Arrow);
                newPosition = new Vector3(0, 0.2f);
                break;
            case BuildType.GunTower:
                bulletMono = Singleton<BattleManager>.Instance.GetBulletMono(BulletType.Gun);
                newPosition = new Vector3(0, 0.2f);
                break;
            case BuildType.CannonTower:
                bulletMono = Singleton<BattleManager>.Instance.GetBulletMono(BulletType.Bomb);
                break;
        }

        if (bulletMono != null) {
            var isSputter = ProVo.SputterRange > 0;
            bulletMono.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
            bulletMono.transform.position = Position + new Vector3(0, 0.5f, 0);
            bulletMono.Fire(this, target, newPosition, isSputter, ProVo.SputterRange, SkillEffectType.Damage);
            bulletMono.gameObject.SetActive(true);
        }

        //启动冷却时间
        ClearAttackCoolTime();
        m_AttackCoolTimeId = TimerHeap.Instance.CallLater(m_Vo.CooldownTime, AttackCoolTimeDoneHandler);
    }

    /// <summary>
    /// Clears the cooldown and fires at the nearest enemy still in range. Together with DoAttack
    /// this keeps a tower shooting once per AtkSpeed while targets remain, and the chain stops when
    /// none are left. It relies on the attack handler existing.
    /// </summary>
    private void AttackCoolTimeDoneHandler()
    {
        m_AttackCoolTimeId = 0;
        //结束
        m_Vo.CooldownTime = 0;

        var target = m_AttackRangeHandler.GetNearlyEnemy(UnitType.All);
        if (target != null)
        {
            DoAttack(target);
        }
    }

    /// <summary>
    /// An id of 0 means no timer, so a second call does nothing.
    /// </summary>
    private void ClearAttackCoolTime()
    {
        if (m_AttackCoolTimeId > 0)
        {
            TimerHeap.Instance.RemoveTimer(m_AttackCoolTimeId);
            m_AttackCoolTimeId = 0;
        }
    }

    public float EndTime {
        get {
            return m_Vo.CooldownTime;
        }
    }

    public float StartTime {
        get
        {
            return m_Vo.StartTime;
        }
    }

    /// <summary>
    /// Takes absolute timestamps on the TimerHeap clock. An end time still in the future registers
    /// this building with UpdateManager so OnLateUpdate polls it each frame. A past end time stops
    /// polling and reports completion right away.
    /// </summary>
    public void SetCoolTime(float startTime, float endTime) {
        m_Vo.StartTime = startTime;
        m_Vo.CooldownTime = endTime;
        if (EndTime > TimerHeap.Instance.Timestamp) {
            m_IsCoolTimeRunning = true;
            UpdateManager.Instance.AddHandler(this);
            DispatchEvent(BuildUpdateType.CoolTimeStart);
        } else {
            StopCoolTime();
            DispatchEvent(BuildUpdateType.CoolTimeComplete);
        }
    }

    public bool IsCoolTimeRunning {
        get {
            return m_IsCoolTimeRunning;
        }
    }

    /// <summary>
    /// Polled every frame while registered. When the end time passes, polling stops. A dismantling
    /// building then shows the completion popup and is removed through BuildModel; any other
    /// building just raises CoolTimeComplete.
    /// </summary>
    public void OnLateUpdate(float deltaTime) {
        if (EndTime > TimerHeap.Instance.Timestamp) {

        } else {
            StopCoolTime();
            if (m_Vo.IsDismantling)
            {
                const string LaValue = "BuildModel_Pop_DismantleComplete";
                var content = LaMgr.GetLa(LaValue);
                content = content.Replace("%name%", m_Lo.Name);
                PopMgr.Instance.Show(content);
                Model<BuildModel, BuildModelEventType>.Instance.RemoveBuild(Id);
            }

            else
            {
                DispatchEvent(BuildUpdateType.CoolTimeComplete);
            }
        }
    }

    /// <summary>
    /// Like SetCoolTime but reuses the stored times, and the running flag keeps it from registering
    /// with UpdateManager twice.
    /// </summary>
    public void StartCoolTime() {
        if (m_IsCoolTimeRunning) return;
        if (EndTime > TimerHeap.Instance.Timestamp) {
            m_IsCoolTimeRunning = true;
            UpdateManager.Instance.AddHandler(this);
            DispatchEvent(BuildUpdateType.CoolTimeStart);
        } else {
            StopCoolTime();
            DispatchEvent(BuildUpdateType.CoolTimeComplete);
        }
    }

    /// <summary>
    /// Safe to repeat; it clears the flag and unregisters from per-frame updates.
    /// </summary>
    public void StopCoolTime() {
        m_IsCoolTimeRunning = false;
        UpdateManager.Instance.RemoveHandler(this);
    }

    /// <summary>
    /// Adds value to current hp and clamps it to [0, HpMax]. For example, hp 30, max 100, value -50
    /// gives -20, clamped to 0; this raises HpRate and then the dead check removes the building. A
    /// change that clamps back to the current value, such as healing at full hp, raises no event.
    /// </summary>
    public virtual void FixHp(int value) {
        var hp = m_Vo.ProVo.Hp;
        var hpMax = m_Vo.ProVo.HpMax;
        hp += value;
        hp = Mathf.Max(0, hp);
        hp = Mathf.Min(hp, hpMax);
        if(m_Vo.ProVo.Hp == hp) {
            return;
        }

        m_Vo.ProVo.Hp = hp;
        DispatchEvent(BuildUpdateType.HpRate);
        UpdateDeadState();
    }

    /// <summary>
    /// Losing the Recruit building ends the game before the removal popup and removal still run.
    /// </summary>
    protected virtual void UpdateDeadState() {
        if (m_Vo.ProVo.Hp <= 0) {
            if (m_Lo.Type == BuildType.Recruit) {
                GameLogicManager.Instance.GameOver();
            }

            const string LaValue = "BuildModel_Pop_BuildDestroy";
            var content = LaMgr.GetLa(LaValue);
            content = content.Replace("%name%", m_Lo.Name);
            PopMgr.Instance.Show(content);
            Model<BuildModel, BuildModelEventType>.Instance.RemoveBuild(Id);
        }
    }

    public UnitProVo BaseProVo {
        get {
            return m_Vo.ProVo;
        }
    }

    public UnitProVo ProVo {
        get {
            return m_Vo.ProVo;
        }
    }

    public virtual void AddBattleRelation(long id) {
    }

    public void RemoveBattleRelation(long id) {

    }

    /// <summary>
    /// 拆除
    /// </summary>
    public void Dismantle()
    {
        if (IsDismantling )
            return;
        if(IsCoolTimeRunning)
            return;

        if (m_JobParser != null)
        {
            m_JobParser.ClearJobTask();
        }
        SetInvalid();

        //（住宿岗位 员工 随机切换职业）（招商中心 员工，随机切换职业）（酒店 房客下班）（非住宿建筑都需要）
        if(m_Lo.Type != BuildType.Cave && m_ActorStore != null && m_ActorStore.Count > 0)
        {
            for (int i = 0; i < m_ActorStore.Count; i ++)
            {
                IActor actor = MapManager.Instance.GetUnit<IActor>(m_ActorStore[i]);
                if (actor != null)
                {
                    actor.IdeaStateType = IdeaStateType.Reset;
                }
            }
        }
        if (m_Lo.DismantleTime <= 0)
        {
            const string LaValue = "BuildModel_Pop_DismantleComplete";
            var content = LaMgr.GetLa(LaValue);
            content = content.Replace("%name%", m_Lo.Name);
            PopMgr.Instance.Show(content);
            Model<BuildModel, BuildModelEventType>.Instance.RemoveBuild(Id);
        }
        else {
            const string laValue = "BuildModel_Pop_DismantleStart";
            var content = LaMgr.GetLa(laValue);
            content = content.Replace("%name%", m_Lo.Name);
            content = content.Replace("%time%", m_Lo.DismantleTime.ToString());
            PopMgr.Instance.Show(content);
            OverlayColor = DismantlingColor;
            //设置状态
            m_Vo.IsDismantling = true;
            // IsDead is set together with IsDismantling, so IsValid turns false at once during the
            // countdown.
            m_Vo.IsDead = true;
            //开始倒计时
            
            var timestamp = TimerHeap.Instance.Timestamp;
            SetCoolTime(timestamp, timestamp + m_Lo.DismantleTime);
            Model<BuildModel, BuildModelEventType>.Instance.DispatchEvent(BuildModelEventType.Dismantle, Id);
        }
    }

    public bool IsDismantling
    {
        get {
            return m_Vo.IsDismantling;
        }
    }

    /// <summary>兼容IUnit接口</summary>
    public List<long> GetBattleRelations(ForceType type) {
        return null;
    }

    /// <summary>兼容IUnit接口</summary>
    public void ClearBattleRelations()
    {
    }

    /// <summary>兼容IUnit接口</summary>
    public void SavePosition() {
    }

    public bool IsDead {
        get {
            return m_Vo.IsDead;
        }
    }

    public virtual int Layer {
        get {
            return m_Layer;
        }

        // Pushes the layer to the GameObject, the skin and the hp bar so they render together.
        set {
            m_Layer = value;

            gameObject.layer = m_Layer;
            if (m_Skin != null) {
                m_Skin.Layer = m_Layer;
            }

            if (m_HpParser != null) {
                m_HpParser.Layer = m_Layer;
            }
        }
    }

    //移除智能
    public void RemoveRangeTarget(IUnit unit)
    {
        if (m_AttackRangeHandler != null)
        {
            m_AttackRangeHandler.RemoveActor(unit, true);
        }
        if (m_ViewRangeHandler != null)
        {
            m_ViewRangeHandler.RemoveActor(unit, true);
        }
    }
    #endregion

    #region IPoolInstance接口
    public bool Visible {
        get {
            return gameObject.activeSelf;
        }

        set {
            gameObject.SetActive(value);
        }
    }

    public bool IsRescued {
        get;

        set;
    }

    //失效
    public void SetInvalid()
    {
        StopCoolTime();
        ClearAttackRange();
        ClearAttackCoolTime();
        RemoveJobParser();

        if (m_ColliderHandler != null)
        {
            m_ColliderHandler.Enabled = false;
            UnityEngine.Object.Destroy(m_ColliderHandler);
            m_ColliderHandler = null;
        }

        if (m_WorkHandler != null) {
            m_WorkHandler.Clear();
            m_WorkHandler = null;
        }

        if (m_HpParser != null)
        {
            PoolManager.Instance.Recover(m_HpParser);
            m_HpParser = null;
        }

        if(m_Store.Count > 0)
        {
            var enumerator = m_Store.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Model<ItemModel, BaseModelEvent>.Instance.RemoveItemCache(enumerator.Current.Value, this);
            }
            enumerator.Dispose();
            m_Store.Clear();
        }
    }


    public void Impl() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Full pooling teardown. It does everything SetInvalid does, and also drops event listeners
    /// and actor ids, hides the object and returns the skin and cooldown handler to the pool. The
    /// shared area and range displays are released only if this building was showing them.
    /// </summary>
    public void Recover() {
        StopCoolTime();
        ClearEventListener();
        ClearAttackRange();
        ClearAttackCoolTime();
        RemoveJobParser();

        m_ActorStore.Clear();
        gameObject.SetActive(false);
        if (m_ColliderHandler != null) {
            m_ColliderHandler.Enabled = false;
            GameObject.Destroy(m_ColliderHandler);
            m_ColliderHandler = null;
        }

        if (m_Skin != null) {
            PoolManager.Instance.Recover(m_Skin);
            m_Skin = null;
        }
        
        if (m_WorkHandler != null) {
            m_WorkHandler.Clear();
            m_WorkHandler = null;
        }

        if(m_CoolTimeHandler != null) {
            PoolManager.Instance.Recover(m_CoolTimeHandler);
            m_CoolTimeHandler = null;
        }

        if (m_HpParser != null) {
            PoolManager.Instance.Recover(m_HpParser);
            m_HpParser = null;
        }

        if(m_Store.Count > 0)
        {
            var enumerator = m_Store.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Model<ItemModel, BaseModelEvent>.Instance.RemoveItemCache(enumerator.Current.Value, this);
            }
            enumerator.Dispose();
            m_Store.Clear();
        }

        IsShowAffectArea = false;
        IsShowAttackArea = false;
        m_IsSelect = false;
        IsRescued = false;

        // Destroy(this) removes this component from its GameObject, so the pooled object needs a
        // new BuildProxy before it can be used again.
        GameObject.Destroy(this);
    }
    #endregion
}
