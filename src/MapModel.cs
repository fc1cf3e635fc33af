/*
 * Holds the map's save data (MapVo) and its runtime view. A new map is generated from a
 * DefaultMapSetting when the cache has none, and Init then creates one MapTile object and one A*
 * node per tile and sets up the camera. Generation opens a random square of Enabled parts ringed
 * by Locked parts. It then spends a shrinking list of free tile positions on roads, water, default
 * buildings, caves and decorations. RefreshPart and RefreshTiles later recompute node states and
 * redraw tiles. Map data must exist before Init, and Init must run before tile or node lookups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Map;
using Common;
using UnityEngine;
using UnityEngine.Tilemaps;

public class MapModel : Model<MapModel, MapModelEventType>, IMap
{
    private MapVo m_MapVo;//地图
    private DefaultMapSetting m_MapSetting;
    /// <summary>
    /// Tile components keyed x + y * MapWidth, the same key as MapVo.Tiles. The array is null until
    /// InitMapTiles runs, and again after ClearMapTiles or ClearCacheData.
    /// </summary>
    private MapTile[] m_MapTils;
    private List<MapPartVo> m_MapEdges = new List<MapPartVo>();
    /// <summary>
    /// Edge parts grouped by the side of the map they touch. InitMapTiles rebuilds these groups,
    /// and a corner part is listed under two directions.
    /// </summary>
    private Dictionary<TownDirType, List<MapPartVo>> m_DirMapEdges = new Dictionary<TownDirType, List<MapPartVo>>();
    private Dictionary<TileRuleType, MapTileData> m_TileDataStore;
    private Transform m_GroundTransform;
    private Transform m_ActorTransform;
    private Transform m_BuildTransform;
    private Transform m_EffectTransform;
    private Transform m_AStarTransform;
    private Transform m_MathTransform;
    private Transform m_BattleStageTransform;
    /// <summary>
    /// World-space bounds of the Locked tiles' positions. It only grows, through UpdateMapRect, and
    /// it drives the camera's view rect.
    /// </summary>
    private Rect m_MapRect;
    /// <summary>
    /// Padding added on every side of m_MapRect before the rect reaches the camera; on PC the same
    /// value is also the first camera Init argument.
    /// </summary>
    private const float ViewRectOffset = 2f;
    private Tilemap m_Tilemap;
    /// <summary>
    /// Created on first use in InitMapTiles, reused on later rebuilds, and set to null by
    /// ClearCacheData.
    /// </summary>
    private AStar m_AStar;

    public override string ModelName
    {
        get { return "MapModel"; }
    }

    public override void InitModelCacheData()
    {
        m_MapSetting = Resources.Load<DefaultMapSetting>("_12SerializData/DefaultMapSetting");
        // A cached MapVo takes priority. A new grass map is generated only when the cache returns
        // none.
        m_MapVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<MapVo>(ModelName);
        if (m_MapVo == null)
        {
            m_MapVo = GetNewMapVo(m_MapSetting, TileRuleType.Grass);
        }
    }

    public void FillMapFromEditor(DefaultMapSetting data)
    {
        m_MapSetting = data;
        // The editor path generates with isEditor true: every part is Enabled, roads are still
        // laid, and no water, caves, decorations or buildings are made, so Builds stays null.
        m_MapVo = GetNewMapVo(m_MapSetting, TileRuleType.Grass, true);
    }
    //显示地图瓦块
    private void InitMapTiles(MapVo mapVo, bool isEditor = false)
    {
        var tilePrefab = Singleton<GameResMgr>.Instance.GetPrefab("MapTile", PrefabSubFolderName.MapTiles);
        var partCount = mapVo.MapParts.Count;
        var tileCount = mapVo.Tiles.Count;
        // Old tile objects are destroyed before the new array is made, so calling this again
        // rebuilds the ground instead of stacking a second set of tiles.
        ClearMapTiles();
        m_MapTils = new MapTile[tileCount];
        m_MapEdges.Clear();
        var mapWidth = mapVo.MapWidth;
        // nodes uses the same key as m_MapTils, so nodes[key] and m_MapTils[key] describe the same
        // cell when the array is handed to the A* grid.
        var nodes = new ANode[tileCount];
        m_DirMapEdges.Clear();
        m_DirMapEdges.Add(TownDirType.East, new List<MapPartVo>());
        m_DirMapEdges.Add(TownDirType.South, new List<MapPartVo>());
        m_DirMapEdges.Add(TownDirType.West, new List<MapPartVo>());
        m_DirMapEdges.Add(TownDirType.North, new List<MapPartVo>());
        var isFirstTile = true;
        for (var i = 0; i < partCount; i++)
        {
            var partVo = mapVo.MapParts[i];
            if (partVo.IsEdge)
            {
                m_MapEdges.Add(partVo);
                // A part with x 0 is filed under South, y 0 under East, the last x under North and
                // the last y under West. A corner part such as (0,0) therefore lands in both South
                // and East.
                if (partVo.x.Equals(0))
                {
                    m_DirMapEdges[TownDirType.South].Add(partVo);
                }
                if (partVo.y.Equals(0))
                {
                    m_DirMapEdges[TownDirType.East].Add(partVo);
                }
                if (partVo.x.Equals(mapVo.PartCountX - 1))
                {
                    m_DirMapEdges[TownDirType.North].Add(partVo);
                }
                if (partVo.y.Equals(mapVo.PartCountY - 1))
                {
                    m_DirMapEdges[TownDirType.West].Add(partVo);
                }
            }
            // Tiles are created part by part inside each part's rect, so every tile gets the part
            // that covers it as its PartVo.
            for (var py = partVo.PartRect.yMin; py < partVo.PartRect.yMax; py++)
            {
                for (var px = partVo.PartRect.xMin; px < partVo.PartRect.xMax; px++)
                {
                    // Row-major key. Here px lies in [0, mapWidth), so the modulo leaves it
                    // unchanged: px 3, py 2 and width 40 give key 83.
                    var key = px % mapWidth + py * mapWidth;
                    var tileVo = mapVo.Tiles[key];
                    tileVo.PartVo = partVo;
                    var go = UnityEngine.Object.Instantiate(tilePrefab) as GameObject;
                    go.name = "Tile|" + tileVo.x + "," + tileVo.y;
                    go.isStatic = true;
                    var tile = go.GetComponent<MapTile>();
                    tile.tag = TagType.MapTile.ToString();
                    tile.gameObject.layer = 10;
                    var node = new ANode();
                    tile.UpdateTileData(tileVo, node);
                    tile.gameObject.transform.SetParent(m_GroundTransform);
                    m_MapTils[key] = tile;
                    node.IsoPosition = tile.IsoPosition;
                    node.Position = tile.gameObject.transform.position;
                    node.ExtraCost = tile.ExtraCost;
                    // Only Locked tiles define the map rect. The first one seeds a zero-size rect
                    // at its position, and later ones widen it without a camera refresh; the
                    // camera is updated once after the loop. If there are no Locked tiles, the
                    // rect keeps its previous value.
                    if (tile.PartType == MapPartType.Locked)
                    {
                        // 地图范围从第一块地块开始
                        if (isFirstTile)
                        {
                            m_MapRect = new Rect(node.Position, Vector2.zero);
                            isFirstTile = false;
                        }
                        UpdateMapRect(node.Position,false);
                    }
                    // Initial node state: water is Disabled in any part, Enabled grass is
                    // Buildable, and everything else is Walkable. Unlike RefreshTiles, this pass
                    // ignores buildings.
                    if (tile.RuleType == TileRuleType.Water)
                    {
                        node.Type = AStarNodeState.Disable;
                    }
                    else if (tile.PartType == MapPartType.Enabled &&
                             tile.RuleType == TileRuleType.Grass)
                    {
                        node.Type = AStarNodeState.Buildable;
                    }
                    else if (tile.PartType == MapPartType.Unknown)
                    {
                        node.Type = AStarNodeState.Walkable;
                    }
                    else
                    {
                        node.Type = AStarNodeState.Walkable;
                    }
                    nodes[key] = node;
                }
            }
        }
        // Tiles are refreshed in a second pass, after the loop has filled the whole array. Every
        // key must have been covered by some part's rect, because an uncovered cell leaves a null
        // entry here.
        for (var i = 0; i < tileCount; i++)
        {
            m_MapTils[i].Refresh(this);
        }
        if (m_AStar == null)
        {
            m_AStar = new AStar();
        }
        // The grid is sized in tiles, MapWidth by MapHeight, with its origin at (0,0).
        m_AStar.InitAStar(nodes, new Vector2Int(mapVo.MapWidth, mapVo.MapHeight), Vector2Int.zero);
        UpdateViewRect(m_MapRect);
    }

    /// <summary>
    /// Grows m_MapRect to include position. Setting xMin or yMin on a Rect keeps the opposite edge
    /// fixed, so xMin 0 and xMax 4 with position x -3 becomes xMin -3, xMax 4. The camera is told
    /// only when the rect grew and isRefresh is true.
    /// </summary>
    private void UpdateMapRect(Vector3 position, bool isRefresh)
    {
        var isChange = false;
        if (m_MapRect.xMin > position.x)
        {
            m_MapRect.xMin = position.x;
            isChange = true;
        }
        if (m_MapRect.yMin > position.y)
        {
            m_MapRect.yMin = position.y;
            isChange = true;
        }
        if (m_MapRect.xMax < position.x)
        {
            m_MapRect.xMax = position.x;
            isChange = true;
        }
        if (m_MapRect.yMax < position.y)
        {
            m_MapRect.yMax = position.y;
            isChange = true;
        }
        if(isChange && isRefresh)
        {
            UpdateViewRect(m_MapRect);
        }
    }

    /// <summary>
    /// Example with the offset of 2: the rect (0,0)-(10,6) becomes (-2,-2)-(12,8) before it is
    /// passed to the camera.
    /// </summary>
    private void UpdateViewRect(Rect rect)
    {
        var r = new Rect(rect);
        r.xMin -= ViewRectOffset;
        r.yMin -= ViewRectOffset;
        r.xMax += ViewRectOffset;
        r.yMax += ViewRectOffset;
        Singleton < CameraManager > .Instance.UpdateViewRect(r);
    }

    /// <summary>
    ///     清除地图瓦块
    /// </summary>
    public void ClearMapTiles(Transform groundTransform = null)
    {
        // Only the array reference is dropped here; the tile objects are removed by the loop
        // below.
        if (m_MapTils != null)
        {
            m_MapTils = null;
        }
        // A null argument falls back to the ground transform. If that is also null, nothing is
        // destroyed.
        if (groundTransform == null)
        {
            groundTransform = m_GroundTransform;
        }
        if (groundTransform != null)
        {
            // DestroyImmediate removes the child at once, so childCount drops on every pass. A
            // deferred Destroy would leave the count unchanged and this loop would never end.
            while (groundTransform.childCount > 0)
            {
                UnityEngine.Object.DestroyImmediate(groundTransform.GetChild(0).gameObject);
            }
        }
    }

    public void Init(Transform mapRoot,bool isEditor = false)
    {
        m_GroundTransform = mapRoot.Find("GroundTransform");
        m_ActorTransform = mapRoot.Find("ActorTransform");
        m_BuildTransform = mapRoot.Find("BuildTransform");
        m_EffectTransform = mapRoot.Find("EffectTransform");
        m_AStarTransform = mapRoot.Find("AStarTransform");
        m_MathTransform = mapRoot.Find("MathTransform");
        m_BattleStageTransform = mapRoot.Find("BattleTransform");
        m_Tilemap = mapRoot.Find("GameTilemap").Find("Tilemap").GetComponent<Tilemap>();
        // Tiles and the A* grid are built only when InitModelCacheData or FillMapFromEditor has
        // already set m_MapVo. Otherwise GetTile, GetNode and NodeStore have nothing to read.
        if (m_MapVo != null)
        {
            InitMapTiles(m_MapVo, isEditor);
        }
        var camera = mapRoot.Find("GameCamera").GetComponent<Camera>();
        var appType = Model<UserModel, UserModelEventType>.Instance.AppPlatformType;
        // PC passes ViewRectOffset as the first camera argument and other platforms pass 1.5; the
        // last argument is 6 on both.
        if(appType == AppPlatformType.PC)
        {
            Singleton<CameraManager>.Instance.Init(camera, ViewRectOffset, 5, 6f);
        }
        else
        {
            Singleton<CameraManager>.Instance.Init(camera, 1.5f, 4f, 6f);
        }
    }


    /// <summary>
    /// Loads each rule type's asset once and caches it; for example Water loads
    /// "_3Palette/CustomTiles/WaterTile". If Resources.Load finds nothing, null is cached and
    /// returned from then on.
    /// </summary>
    public MapTileData GetTileData(TileRuleType type)
    {
        if (m_TileDataStore == null)
        {
            m_TileDataStore = new Dictionary<TileRuleType, MapTileData>();
        }
        if (!m_TileDataStore.ContainsKey(type))
        {
            var tileData = Resources.Load<MapTileData>("_3Palette/CustomTiles/" + type + "Tile");
            m_TileDataStore.Add(type, tileData);
        }
        return m_TileDataStore[type];
    }

    /// <summary>
    ///     获取一个区块信息
    /// </summary>
    /// <param name="parts"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private MapPartVo GetMapPart(List<MapPartVo> parts, int x, int y)
    {
        // Searches the list it is given rather than m_MapVo, so generation can use it before
        // m_MapVo exists. Grid sizes come from m_MapSetting, and an index outside the list returns
        // null.
        var index = IsometricUtils.GetIndexFromMapPosition(x, y, m_MapSetting.PartCountX,
            m_MapSetting.PartCountY, m_MapSetting.PartCountX);
        if (index >= 0 && index < parts.Count)
        {
            return parts[index];
        }
        return null;
    }

    private MapPartVo GetMapPart(List<MapPartVo> parts, Vector2Int isoPosition)
    {
        return GetMapPart(parts, isoPosition.x, isoPosition.y);
    }

    public MapPartVo GetMapPart(int x, int y)
    {
        // Same lookup as the list-based overload, but against the live map's parts.
        var index = IsometricUtils.GetIndexFromMapPosition(x, y, m_MapSetting.PartCountX,
            m_MapSetting.PartCountY, m_MapSetting.PartCountX);
        if (index >= 0 && index < m_MapVo.MapParts.Count)
        {
            return m_MapVo.MapParts[index];
        }
        return null;
    }

    public MapPartVo GetMapPart(Vector2Int isoPosition)
    {
        return GetMapPart(isoPosition.x, isoPosition.y);
    }

    public MapPartVo GetMapPart(int index)
    {
        // No range check here: the List indexer throws for an index outside MapParts.
        return m_MapVo.MapParts[index];
    }

    /// <summary>
    ///     获取一批类型相同的块信息
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public List<MapPartVo> GetMapParts(MapPartType type)
    {
        var mapParts = new List<MapPartVo>();
        var total = m_MapVo.MapParts.Count;
        for (var i = 0; i < total; i++)
        {
            var part = m_MapVo.MapParts[i];
            if (part.Type == type)
            {
                mapParts.Add(part);
            }
        }
        // Returns null rather than an empty list when no part has the type, so callers must check
        // for null.
        return mapParts.Count > 0 ? mapParts : null;
    }

    public MapTile GetTile(Vector2Int position)
    {
        return GetTile(position.x, position.y);
    }

    public MapTile GetTile(int x, int y)
    {
        // Uses the same row-major key as InitMapTiles, sized by m_MapSetting.MapWidth. Only the
        // combined key is bounds-checked, and m_MapTils must already exist.
        var key = x % m_MapSetting.MapWidth + y * m_MapSetting.MapWidth;
        if (key >= 0 && key < m_MapTils.Length)
        {
            return m_MapTils[key];
        }
        return null;
    }

    public BuildProxy GetProxy(int x, int y)
    {
        return Model<BuildModel, BuildModelEventType>.Instance.GetBuild(x, y);
    }

    public ANode[] NodeStore
    {
        get { return m_AStar.NodeStore; }
    }

    /// <summary>
    ///     创建地图数据
    /// </summary>
    /// <param name="mapSetting"></param>
    /// <param name="defaultTileType"></param>
    /// <param name="isEditor"></param>
    /// <returns></returns>
    private MapVo GetNewMapVo(DefaultMapSetting mapSetting, TileRuleType defaultTileType, bool isEditor = false)
    {
        // Builds the map in stages that share positions, the list of tile coordinates still free.
        // Each stage removes what it claims, so later stages pick only from tiles nothing has
        // taken. Editor maps skip water, buildings, caves and decorations.
        var mapVo = new MapVo();
        mapVo.PartWidth = mapSetting.PartWidth;
        mapVo.PartHeight = mapSetting.PartHeight;
        var positions = new List<Vector2Int>();
        //创建地图区块数据
        var mapParts = new List<MapPartVo>();
        // Parts are laid out row by row, so Index equals x + y * PartCountX. With PartWidth 5,
        // part (2,3) covers the 5-by-5 tile rect starting at (10,15).
        for (var PartY = 0; PartY < mapSetting.PartCountY; PartY++)
        {
            for (var PartX = 0; PartX < mapSetting.PartCountX; PartX++)
            {
                var partVo = new MapPartVo();
                partVo.x = PartX;
                partVo.y = PartY;
                partVo.PartRect = new RectInt(PartX * mapSetting.PartWidth, PartY * mapSetting.PartHeight, mapSetting.PartWidth, mapSetting.PartHeight);
                partVo.Type = isEditor ? MapPartType.Enabled : MapPartType.Unknown;
                // Parts in the outermost ring are edges. InitLockedPartState never turns an edge
                // part Locked.
                if (partVo.x.Equals(0) || partVo.y.Equals(0) || partVo.x.Equals(mapSetting.PartCountX - 1) ||
                    partVo.y.Equals(mapSetting.PartCountY - 1))
                {
                    partVo.IsEdge = true;
                }
                else
                {
                    partVo.IsEdge = false;
                }
                partVo.Index = mapParts.Count;
                mapParts.Add(partVo);
            }
        }
        //创建瓦块数据
        var mapWidth = mapSetting.MapWidth;
        var mapHeight = mapSetting.MapHeight;
        var tiles = new List<MapTileVo>();
        for (var y = 0; y < mapHeight; y++)
        {
            for (var x = 0; x < mapWidth; x++)
            {
                var tileVo = new MapTileVo();
                tileVo.x = x;
                tileVo.y = y;
                tileVo.RuleType = defaultTileType;
                // The tile grid is row-major like the parts, with every tile set to the default
                // type and the outermost ring of tiles flagged as edges.
                if (x.Equals(0) || y.Equals(0) || x.Equals(mapWidth - 1) || y.Equals(mapHeight - 1))
                {
                    tileVo.IsEdge = true;
                }
                else
                {
                    tileVo.IsEdge = false;
                }
                tiles.Add(tileVo);
                positions.Add(new Vector2Int(x, y));
            }
        }
        //填充默认路径
        //获取初始地块
        var minPartX = 2;
        var maxPartX = mapSetting.PartCountX - mapSetting.InitialPartSize - 2;
        var minPartY = 2;
        var maxPartY = mapSetting.PartCountY - mapSetting.InitialPartSize - 2;
        var idxX = RandomUtils.GetRandom(minPartX, maxPartX);
        var idxY = RandomUtils.GetRandom(minPartY, maxPartY);
        var offsetX = idxX * mapSetting.PartWidth;
        var offsetY = idxY * mapSetting.PartHeight;
        // oriPos is the tile coordinate of the square's lower corner, the same value as (offsetX,
        // offsetY); roads and default buildings are placed relative to it.
        var oriPos = new Vector2Int(idxX * mapSetting.PartWidth, idxY * mapSetting.PartHeight);
        for (var PartY = idxY; PartY < idxY + mapSetting.InitialPartSize; PartY++)
        {
            for (var PartX = idxX; PartX < idxX + mapSetting.InitialPartSize; PartX++)
            {
                var index = IsometricUtils.GetIndexFromMapPosition(PartX, PartY, mapSetting.PartCountX,
                    mapSetting.PartCountY, mapSetting.PartCountX);
                var partVo = mapParts[index];
                // Marks the part Enabled and its non-edge neighbours Locked. A neighbour that an
                // earlier iteration Locked is set back to Enabled when the loop reaches it, so
                // only the ring around the square stays Locked. Only the square's tiles leave
                // positions, so Locked tiles stay free for later stages.
                InitLockedPartState(mapParts, partVo, MapPartType.Enabled);
                //从表格里移除已填充过的地块位置
                RemoveValidPosFromEnablePart(positions, partVo);
            }
        }
       
        if (mapSetting.DefaultRoads!= null)
        {
           var total = mapSetting.DefaultRoads.Count;
            for (var i = 0; i < total; i++)
            {
                var pos = mapSetting.DefaultRoads[i];
                // Road offsets are relative to oriPos. In-range road tiles are also removed from
                // the free list, and this step runs for editor maps too.
                var newPos = pos + oriPos;
                var index = IsometricUtils.GetIndexFromMapPosition(newPos.x, newPos.y, mapWidth, mapHeight, mapWidth);
                if (index >= 0 && index < tiles.Count)
                {
                    tiles[index].RuleType = TileRuleType.Road;
                    if (positions.Contains(newPos))
                    {
                        positions.Remove(newPos);
                    }
                }
            }
        }
        if (isEditor == false)
        {
            var waterRateSetting = GameSettingLO.Get("Map_WaterRate");
            var waterDensitySetting = GameSettingLO.Get("Map_WaterDensity");
            // Settings are parsed with the invariant culture, so a value such as "0.1" reads the
            // same under any device locale.
            var waterRate = float.Parse(waterRateSetting.Content, CultureInfo.InvariantCulture);
            if (waterRate > 0f)
            {
                var density = Mathf.Clamp(float.Parse(waterDensitySetting.Content, CultureInfo.InvariantCulture), 0f, 1f);
                // The water count is taken from the free tiles left at this point; 1000 free tiles
                // at rate 0.1 give 100 water tiles.
                var total = Mathf.RoundToInt(positions.Count * waterRate);
                // ToList makes a copy, so the in-place Shuffle inside GetNextValidTile does not
                // reorder the shared MapType.FourDirection array.
                var dirs = MapType.FourDirection.ToList();
                var randomIndex = positions.Count > 0 ? RandomUtils.GetRandom(0, positions.Count - 1) : -1;
               
                while (randomIndex >= 0 && total > 0)
                {
                    var pos = positions[randomIndex];
                    // Water tiles leave the free list, so caves and decorations are never placed
                    // on water. The tile index is recomputed from the coordinates because indexes
                    // into positions shift as entries are removed.
                    positions.RemoveAt(randomIndex);
                    total--;
                    var index = IsometricUtils.GetIndexFromMapPosition(pos.x, pos.y, mapWidth, mapHeight, mapWidth);
                    if (index >= 0 && index < tiles.Count)
                    {
                        tiles[index].RuleType = TileRuleType.Water;
                    }
                    // With chance density, the next tile is a free 4-way neighbour of this one,
                    // which grows water into clusters. Otherwise, or when no neighbour is free, a
                    // new random free tile is drawn.
                    if (RandomUtils.GetRandomHit(density))
                    {
                        randomIndex = GetNextValidTile(positions, dirs, pos);
                    }
                    else if (positions.Count > 0)
                    {
                        randomIndex = RandomUtils.GetRandom(0, positions.Count - 1);
                    }
                    else
                    {
                        randomIndex = -1;
                    }
                }
            }
        }
        //==建筑==
        if (isEditor == false)
        {
            // Builds is created only for non-editor maps.
            mapVo.Builds = new Dictionary<long, BuildVo>();
            if (mapSetting.DefaultBuilds != null)
            {
                var total = mapSetting.DefaultBuilds.Count;
                for (var i = 0; i < total; i++)
                {
                    var config = mapSetting.DefaultBuilds[i];
                    var buildVo = Model<BuildModel, BuildModelEventType>.Instance.GetBuildVoFromDefaultConfig(config, 1);
                    // Default buildings are shifted by the initial square's tile offset. Only the
                    // tile at their IsoPosition leaves the free list, and a duplicate Id makes
                    // Dictionary.Add throw.
                    buildVo.IsoPosition.x += offsetX;
                    buildVo.IsoPosition.y += offsetY;
                    if (positions.Contains(buildVo.IsoPosition))
                    {
                        positions.Remove(buildVo.IsoPosition);
                    }
                    mapVo.Builds.Add(buildVo.Id, buildVo);
                }
            }
        }
        mapVo.MapWidth = mapWidth;
        mapVo.MapHeight = mapHeight;
        mapVo.PartCountX = mapSetting.PartCountX;
        mapVo.PartCountY = mapSetting.PartCountY;
        mapVo.MapParts = mapParts;
        mapVo.Tiles = tiles;
        if (isEditor == false)
        {
            //剩余资源块也进行随机生成资源
            var configDic = new Dictionary<BuildType, List<BuildConfigLO>>();
            // Groups every BuildConfigLO by its BuildType so caves and decorations can be picked
            // by type.
            var enumerator = BuildConfigLO.Dictionary.GetEnumerator();
            while(enumerator.MoveNext())
            {
                if(!configDic.ContainsKey(enumerator.Current.Value.Type))
                {
                    configDic.Add(enumerator.Current.Value.Type, new List<BuildConfigLO>());
                }
                configDic[enumerator.Current.Value.Type].Add(enumerator.Current.Value);
            }
            enumerator.Dispose();
            // Counts the parts that are not Enabled, which are the Unknown and Locked parts; this
            // count drives the number of caves.
            var total = 0;
            for (var i = 0; i < mapParts.Count; i++)
            {
                if (mapParts[i].Type != MapPartType.Enabled)
                {
                    total++;
                }
            }
            // Takes the first Cave config. A missing Cave key makes the lookup throw
            // KeyNotFoundException.
            var caveConfig = configDic[BuildType.Cave][0];
            var caveSetting = GameSettingLO.Get("Map_InitCave");
            var enemyTimes = GameSettingLO.Get("Map_InitCaveSpawnEnemyRandomTime").Content.Split('|');
            // The setting holds two numbers separated by '|', used as the minimum and maximum of
            // the cave cooldown roll.
            Vector2 enemyTime = new Vector2(float.Parse(enemyTimes[0], CultureInfo.InvariantCulture), float.Parse(enemyTimes[1], CultureInfo.InvariantCulture));
            // Collects the initial square and its Locked ring; caves placed inside these parts get
            // a rolled cooldown.
            var caveInitialAreas = new List<MapPartVo>();
            for (var i = 0; i < mapParts.Count; i++)
            {
                if (mapParts[i].Type == MapPartType.Enabled || mapParts[i].Type == MapPartType.Locked)
                {
                    caveInitialAreas.Add(mapParts[i]);
                }
            }
            // The cave count is floor(non-Enabled parts × Map_InitCave): 90 parts at 0.2 give 18
            // caves, or fewer if free tiles run out.
            for (var i = Mathf.FloorToInt(total * float.Parse(caveSetting.Content, CultureInfo.InvariantCulture)); i > 0 && positions.Count > 0; i--)
            {
                var randomIndex = RandomUtils.GetRandom(0, positions.Count - 1);
                var caveTilePos = positions[randomIndex];
                positions.Remove(caveTilePos);
                BuildVo buildVo = Model<BuildModel, BuildModelEventType>.Instance.GetBuildVoFromLo(caveConfig,caveTilePos);
                for (int j = 0; j < caveInitialAreas.Count; j++)
                {
                    if (caveInitialAreas[j].PartRect.Contains(caveTilePos))
                    {
                        // Only caves whose tile lies inside one of the initial parts get a random
                        // CooldownTime from the configured range; all other caves keep the value
                        // set by GetBuildVoFromLo.
                        buildVo.CooldownTime = RandomUtils.GetRandom(enemyTime.x, enemyTime.y);
                    }
                }
                mapVo.Builds.Add(buildVo.Id, buildVo);
            }
            //装饰建筑生成
            var configs = configDic[BuildType.Decorate];
            BuildConfigLO curConfig = null;
            var rateSetting = GameSettingLO.Get("Map_DecorateRate");
            var densitySetting = GameSettingLO.Get("Map_DecorateDensity");
            var rate = float.Parse(rateSetting.Content, CultureInfo.InvariantCulture);
            if (rate > 0f)
            {
                var density = Mathf.Clamp(float.Parse(densitySetting.Content, CultureInfo.InvariantCulture), 0f, 1f);
                var dirs = MapType.EightDirection.ToList();
                // The decoration count is based on the free tiles left after water, buildings and
                // caves.
                var decorateTotal = Mathf.RoundToInt(positions.Count * rate);
                var randomIndex = positions.Count > 0 ? RandomUtils.GetRandom(0, positions.Count - 1) : -1;
                while (randomIndex >= 0 && decorateTotal > 0)
                {
                    var pos = positions[randomIndex];
                    positions.RemoveAt(randomIndex);
                    decorateTotal--;
                    // The previous config is kept half the time, so neighbouring decorations often
                    // share a config. If configs is empty, GetRandomElm returns null.
                    if (curConfig == null || RandomUtils.GetRandomHit(0.5f))
                    {
                         curConfig = RandomUtils.GetRandomElm(configs);
                    }
                    var vo = Model<BuildModel, BuildModelEventType>.Instance.GetBuildVoFromLo(curConfig, pos);
                    mapVo.Builds.Add(vo.Id, vo);
                    // Works like the water loop but with 8 directions, so decorations can also
                    // cluster diagonally.
                    if (RandomUtils.GetRandomHit(density))
                    {
                        randomIndex = GetNextValidTile(positions, dirs, pos);
                    }
                    else if (positions.Count > 0)
                    {
                        randomIndex = RandomUtils.GetRandom(0, positions.Count - 1);
                    }
                    else
                    {
                        randomIndex = -1;
                    }
                }
            }
        }
        return mapVo;
    }

    /// <summary>
    /// Shuffles dirs in place and returns the list index of the first neighbour of now that is
    /// still free. For now (4,4), a shuffled first dir (0,1) returns the index of (4,5) if that
    /// tile is free. With no free neighbour it returns a random index, and it returns -1 when the
    /// list is empty.
    /// </summary>
    private int GetNextValidTile(List<Vector2Int> list, List<Vector2Int> dirs, Vector2Int now)
    {
        RandomUtils.Shuffle(dirs);
        var total = dirs.Count;
        for (int j = 0; j < total; j++)
        {
            var tile = now + dirs[j];
            if (list.Contains(tile))
            {
                return list.IndexOf(tile);
            }
        }
        if (list.Count > 0)
        {
            return RandomUtils.GetRandom(0, list.Count - 1);
        }
        return -1;
    }

    /// <summary>
    /// Removes every tile coordinate inside the part's rect from the free list; coordinates already
    /// gone are skipped.
    /// </summary>
    private void RemoveValidPosFromEnablePart(List<Vector2Int> list, MapPartVo partVo)
    {
        for (var x = partVo.PartRect.xMin; x < partVo.PartRect.xMax; x++)
        {
            for (var y = partVo.PartRect.yMin; y < partVo.PartRect.yMax; y++)
            {
                var pos = new Vector2Int(x, y);
                if(list.Contains(pos))
                {
                    list.Remove(pos);
                }
            }
        }
    }

    /// <summary>
    /// Generation-time variant of RefreshPart. It works on the given list, turns any non-Enabled,
    /// non-edge neighbour Locked, and raises no event or tile refresh.
    /// </summary>
    private void InitLockedPartState(List<MapPartVo> allParts, MapPartVo partVo, MapPartType type)
    {
        partVo.Type = type;
        if (type == MapPartType.Enabled)
        {
            var pos = new Vector2Int(partVo.x, partVo.y);
            var total = MapType.EightDirection.Length;
            for (int j = 0; j < total; j++)
            {
                var newPartVo = GetMapPart(allParts, pos + MapType.EightDirection[j]);
                if (newPartVo != null && newPartVo.Type != MapPartType.Enabled && !newPartVo.IsEdge)
                {
                    newPartVo.Type = MapPartType.Locked;
                }
            }
        }
    }

    /// <summary>
    ///     设置地图区块的类型
    /// </summary>
    /// <param name="partVo">区块数据</param>
    /// <param name="type">类型</param>
    /// <param name="isRefreshTile">是否刷新瓦块类型</param>
    public void RefreshPart(MapPartVo partVo, MapPartType type,bool isRefreshTile = true)
    {
        // The part itself is redrawn before its neighbours are updated.
        partVo.Type = type;
        if (isRefreshTile)
        {
            RefreshTiles(partVo.PartRect);
        }
        //刷新区块周围瓦块类型
        if (type == MapPartType.Enabled)
        {
            var pos = new Vector2Int(partVo.x, partVo.y);
            var total = MapType.EightDirection.Length;
            for (int i = 0; i < total; i++)
            {
                var newPartVo = GetMapPart(pos + MapType.EightDirection[i]);
                // Unlike generation, only Unknown neighbours become Locked here, and edge parts
                // are not excluded.
                if (newPartVo != null && newPartVo.Type == MapPartType.Unknown)
                {
                    newPartVo.Type = MapPartType.Locked;
                    if (isRefreshTile)
                    {
                        RefreshTiles(newPartVo.PartRect);
                    }
                }
            }
        }
        // One MapPartChange event is sent, for the part passed in only; neighbours that turned
        // Locked get no event.
        DispatchEvent(MapModelEventType.MapPartChange, partVo);
    }

    public void RefreshTiles(int x, int y)
    {
        // Only the centre cell's A* links are updated, and node Type is not recomputed. The loop
        // then redraws the tiles and rechecks the buildings in the 3×3 block around (x, y).
        UpdateNodeState(x, y);
        var rect = new RectInt(x - 1, y - 1, 3, 3);
        for (int px = rect.xMin; px < rect.xMax; px++)
        {
            for (int py = rect.yMin; py < rect.yMax; py++)
            {
                var tile = Instance.GetTile(px, py);
                if (tile != null)
                {
                    tile.Refresh(Instance);
                }
                var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(px, py);
                if (build != null)
                {
                    build.UpdateValidState();
                }
            }
        }
    }

    /// <summary>
    /// Recomputes each tile's node type, then updates its links, redraws it, grows the map rect for
    /// Locked tiles and rechecks its building. Cells without a tile are skipped.
    /// </summary>
    public void RefreshTiles(RectInt rect)
    {
        for (var py = rect.yMin; py < rect.yMax; py++)
        {
            for (var px = rect.xMin; px < rect.xMax; px++)
            {
                var tile = Instance.GetTile(px, py);
                if (tile != null)
                {
                    var proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(tile.IsoPosition);
                    // Checks run in priority order: water is Disabled, an Unknown part is
                    // Walkable, a building makes the cell HasSundries for Decorate or HasBeenBuilt
                    // otherwise, Enabled grass is Buildable, and anything else is Walkable.
                    if (tile.RuleType == TileRuleType.Water)
                    {
                        tile.Node.Type = AStarNodeState.Disable;
                    }
                    else if (tile.PartType == MapPartType.Unknown)
                    {
                        tile.Node.Type = AStarNodeState.Walkable;
                    }
                    else if (proxy != null)
                    {
                        if (proxy.Lo.Type == BuildType.Decorate)
                        {
                            tile.Node.Type = AStarNodeState.HasSundries;
                        }
                        else
                        {
                            tile.Node.Type = AStarNodeState.HasBeenBuilt;
                        }
                    }
                    else if (tile.PartType == MapPartType.Enabled &&
                             tile.RuleType == TileRuleType.Grass)
                    {
                        tile.Node.Type = AStarNodeState.Buildable;
                    }
                    else
                    {
                        tile.Node.Type = AStarNodeState.Walkable;
                    }
                    // Links are updated after Type is set, so they use the new state.
                    UpdateNodeState(px, py);
                    tile.Refresh(this);
                    if (tile.PartType == MapPartType.Locked)
                    {
                        // Passing true lets a Locked tile that widens the rect update the camera's
                        // view rect straight away.
                        UpdateMapRect(tile.Node.Position, true);
                    }
                    if (proxy != null)
                    {
                        proxy.UpdateValidState();
                    }
                }
            }
        }
    }

    public ANode GetNode(int x, int y)
    {
        return m_AStar.GetNode(x, y);
    }

    public ANode GetNode(Vector2Int isoPosition)
    {
        return m_AStar.GetNode(isoPosition.x, isoPosition.y);
    }

    /// <summary>
    ///     更新节点的状态
    /// </summary>
    public void UpdateNodeState(int x, int y)
    {
        m_AStar.UpdateLinks(x, y);
    }

    /// <summary>
    /// Appends the part at (x, y) to source when the index lies inside allParts and the entry is
    /// not null, then returns source so calls can chain.
    /// </summary>
    private List<MapPartVo> AddValidPartVo(List<MapPartVo> allParts, List<MapPartVo> source, int x,
        int y)
    {
        var index = IsometricUtils.GetIndexFromMapPosition(x, y, m_MapSetting.PartCountX,
            m_MapSetting.PartCountY, m_MapSetting.PartCountX);
        if (index >= 0 && index < allParts.Count)
        {
            var partVo = allParts[index];
            if (partVo != null)
            {
                source.Add(partVo);
            }
        }
        return source;
    }

    public List<MapPartVo> GetDirPartEdges(TownDirType type)
    {
        // Returns the live internal list. The result is null for a direction that is not a key,
        // which means any direction until InitMapTiles has run.
        if (m_DirMapEdges.ContainsKey(type))
        {
            return m_DirMapEdges[type];
        }
        return null;
    }

    public MapVo MapVo
    {
        get { return m_MapVo; }
    }

    public AStar AStar
    {
        get
        {
            return m_AStar;
        }
    }

    public Tilemap Tilemap
    {
        get { return m_Tilemap; }
    }

    public Transform GroundTransform
    {
        get { return m_GroundTransform; }
    }

    public Transform BuildTransform
    {
        get { return m_BuildTransform; }
    }

    public Transform ActorTransform
    {
        get { return m_ActorTransform; }
    }

    public Transform EffectTransform
    {
        get { return m_EffectTransform; }
    }

    public Transform AStarTransform
    {
        get { return m_AStarTransform; }
    }

    public Transform MathTransform
    {
        get { return m_MathTransform; }
    }

    public Transform BattleStageTransform
    {
        get { return m_BattleStageTransform; }
    }

    public List<MapPartVo> GetEdgeParts()
    {
        // Returns the live list that InitMapTiles clears and refills, so callers should not keep
        // it across rebuilds.
        return m_MapEdges;
    }

    public override void SaveCacheData()
    {
        // Stores the whole MapVo under the model name; InitModelCacheData reads it back from the
        // same key.
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_MapVo);
    }

    public override void ClearCacheData()
    {
        // Drops tiles, edges, map data and the A* object, so the next InitModelCacheData and Init
        // build them again; the map manager's unit store is also cleared.
        m_MapTils = null;
        m_MapEdges.Clear();
        m_MapVo = null;
        m_AStar = null;
        Singleton<MapManager>.Instance.ClearUnitStore(true);
        base.ClearCacheData();
    }
}

/// <summary>
/// One part of the part grid. x runs along PartCountX and y along PartCountY, and PartRect is the
/// block of tiles the part covers.
/// </summary>
public class MapPartVo
{
    public int Index;
    public int x;//行
    public int y;//列
    public RectInt PartRect;
    public MapPartType Type;
    public bool IsEdge;//是否是边界
    public bool IsExploring;//是否正在探索
}

/// <summary>
/// One tile cell, stored in MapVo.Tiles at x + y * MapWidth. PartVo is filled in by InitMapTiles,
/// not during generation.
/// </summary>
public class MapTileVo
{
    public int x;
    public int y;
    public TileRuleType RuleType;
    public MapPartVo PartVo;
    public bool IsEdge;//是否是边界
    public bool IsEdgePart;
}

/// <summary>
/// Saved map state. Tiles and MapParts are both row-major, and Builds is keyed by build Id and is
/// null for editor-generated maps.
/// </summary>
public class MapVo : BaseVo
{
    public int MapWidth;
    public int MapHeight;
    public int PartWidth;
    public int PartHeight;
    public int PartCountX;
    public int PartCountY;
    public List<MapPartVo> MapParts;
    public List<MapTileVo> Tiles;
    public Dictionary<long, BuildVo> Builds;
}
