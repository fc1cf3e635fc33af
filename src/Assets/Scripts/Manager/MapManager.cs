/*
 * Central map service that converts between world, screen and isometric cell positions. It finds
 * cells to walk or build on by searching square rings around a point, and builds waypoint lists
 * from the A* pathfinder held by MapModel. It also keeps a registry of map units keyed by id.
 * Units are added with AddUnit and removed with RemoveUnit, which tells each unit in a second,
 * smaller registry to drop its links to the removed one. ClearUnitStore returns every unit to the
 * pool. Tile and node data stay in MapModel; this class holds only the unit registries and the
 * pending home-exit timers.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Tilemaps;
using Newtonsoft.Json;

public class MapManager : Singleton<MapManager>
{
    public void FillMapTile(Vector2Int isoPosition, TileRuleType type, AStarNodeState state)
    {
        FillMapTile(isoPosition.x, isoPosition.y, type, state);
    }

    /// <summary>
    /// Sets both the tile's drawing rule and its pathfinding node state, then asks the model to
    /// refresh the tiles at that cell. Coordinates with no tile are ignored.
    /// </summary>
    public void FillMapTile(int x, int y, TileRuleType type, AStarNodeState state)
    {
        MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(x, y);
        if (tile != null)
        {
            tile.TileVo.RuleType = type;
            tile.Node.Type = state;
            Model<MapModel, MapModelEventType>.Instance.RefreshTiles(x, y);
        }
    }

    /// <summary>
    /// Appends the map part at the cell only when one exists and returns the same list, so calls
    /// can be chained.
    /// </summary>
    private List<MapPartVo> AddValidPartVo(List<MapPartVo> source, int x, int y)
    {
        MapPartVo vo = Model<MapModel, MapModelEventType>.Instance.GetMapPart(x, y);
        if (vo != null)
        {
            source.Add(vo);
        }
        return source;
    }

    /// <summary>
    /// Places resident riskers whose idea state is Reset, Idle, Sleep, Stroll or FallDown. Each is
    /// moved into its home building, hidden, and given a timer that brings it out after 1 to 3
    /// seconds. A resident whose home building is not found is freed instead.
    /// </summary>
    public void InitMapActors()
    {
        // Only the id list is emptied here; ClearUnitStore is what cancels the timers behind these
        // ids.
        m_DelayExitHomeList.Clear();

        List<long> residentList = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
        if (residentList != null && residentList.Count > 0)
        {
            for (int i = 0, max = residentList.Count; i < max; i++)
            {
                RiskerVo vo = Model<RiskerModel, RiskerModelEvent>.Instance.GetRiskerVo(residentList[i]);
                if (vo.IdeaType == IdeaStateType.Reset || vo.IdeaType == IdeaStateType.Idle || vo.IdeaType == IdeaStateType.Sleep || vo.IdeaType == IdeaStateType.Stroll
                    || vo.IdeaType == IdeaStateType.FallDown)
                {
                    BuildProxy build = null;
                    if (vo.Home > 0)
                    {
                        build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(vo.Home);
                        if (build != null)
                        {
                            // The record is moved to the building before UpdateActorVo, so the
                            // actor is updated at the building's position.
                            vo.Position = build.Position;
                            vo.EntryBuildId = vo.Home;
                        }
                    }
                    RiskerActor actor = Model<RiskerModel, RiskerModelEvent>.Instance.UpdateActorVo(vo);
                    if (actor != null)
                    {
                        actor.Visible = false;
                        if (build != null)
                        {
                            build.Entry(actor.Id);
                            // The timer id is kept so that ClearUnitStore can cancel the exit
                            // before DelayExitHome runs on a recovered actor.
                            uint timerId = Singleton<TimerHeap>.Instance.CallLater<RiskerActor>(RandomUtils.GetRandom(1f, 3f), DelayExitHome, actor);
                            m_DelayExitHomeList.Add(timerId);
                        }
                        else
                        {
                            actor.FreeActor();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A cell counts as unknown when it has no tile (off the map) or when its part is of type
    /// Unknown.
    /// </summary>
    public bool IsUnknown(Vector2Int isoPosition)
    {
        MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(isoPosition.x, isoPosition.y);
        if (tile != null)
        {
            MapPartVo partVo = tile.PartVo;
            if (partVo != null && partVo.Type == MapPartType.Unknown)
            {
                return true;
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Timer callback from InitMapActors. A fallen actor is freed rather than let out. Any other
    /// actor leaves its home building, has its entry id cleared, and returns to the Reset idea
    /// state.
    /// </summary>
    private void DelayExitHome(RiskerActor actor)
    {
        actor.Visible = true;
        if (actor.IdeaStateType != IdeaStateType.FallDown)
        {
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.Home);
            if (build != null)
            {
                build.Exit(actor.Id);
            }
            actor.EntryBuildId = 0;
            actor.IdeaStateType = IdeaStateType.Reset;
        }
        else
        {
            actor.FreeActor();
        }
    }

    public Vector2Int GetNearValidRoadIsoPosition(Vector2Int isoPosition, bool isRoadPriority = false)
    {
        Vector3 position = GetWorldPosition(isoPosition);
        return GetNearValidRoadIsoPosition(position, isRoadPriority);
    }

    /// <summary>
    /// Returns the start cell when it is walkable and, with isRoadPriority, has no extra cost.
    /// Otherwise it scans square rings of radius 1 to 14 around the start and stops at the first
    /// ring holding any walkable node. From that ring it picks the node with the lowest ExtraCost,
    /// breaking ties by the shortest distance to position. If no ring has a walkable node, the
    /// start cell is returned even though it is not walkable.
    /// </summary>
    public Vector2Int GetNearValidRoadIsoPosition(Vector3 position, bool isRoadPriority = false)
    {
        Vector2Int startIsoPosition = GetIsoPosition(position);
        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(startIsoPosition.x, startIsoPosition.y);
        if (node != null && node.Walkable)
        {
            if (!isRoadPriority || node.ExtraCost <= 0)
            {
                return node.IsoPosition;
            }
        }

        List<ANode> candidates = null;
        int step = 1;
        // RectInt is used here with width and height holding the maximum x and y, not sizes.
        // Example: start (10,10) at step 2 gives x and y from 8 to 12, a ring of 16 border cells.
        RectInt searchRect = new RectInt(startIsoPosition.x, startIsoPosition.y, startIsoPosition.x, startIsoPosition.y);
        while (step < 15)
        {
            searchRect.x = startIsoPosition.x - step;
            searchRect.y = startIsoPosition.y - step;
            searchRect.width = startIsoPosition.x + step;
            searchRect.height = startIsoPosition.y + step;
            for (int i = searchRect.x; i <= searchRect.width; i++)
            {
                for (int j = searchRect.y; j <= searchRect.height; j++)
                {
                    ANode searchNode = Model<MapModel, MapModelEventType>.Instance.GetNode(i, j);
                    // Every cell of the square is fetched, but only border cells are taken. Each
                    // ring therefore adds only cells exactly step away in Chebyshev distance.
                    if (i == searchRect.x || j == searchRect.y || i == searchRect.width || j == searchRect.height)
                    {
                        if (searchNode != null && searchNode.Walkable)
                        {
                            if (candidates == null)
                            {
                                candidates = new List<ANode>();
                            }
                            // TempDistance is stored on the shared node itself, so its value holds
                            // only for this call.
                            searchNode.TempDistance = VectorUtils.Distance(position, searchNode.Position);
                            candidates.Add(searchNode);
                        }
                    }
                }
            }
            if (candidates != null && candidates.Count > 0) break;
            step++;
        }

        if (candidates != null && candidates.Count > 0)
        {
            // A ring is accepted even if all its walkable cells have extra cost, so with
            // isRoadPriority the result can still be a costly cell.
            candidates = candidates.OrderBy(cost => cost.ExtraCost).ThenBy(distance => distance.TempDistance).ToList();
            return candidates[0].IsoPosition;
        }

        return startIsoPosition;
    }

    public Vector2Int GetNearValidRoadIsoPosition(Vector3 startPosition, Vector3 position, bool isRoad = false)
    {
        return GetNearValidRoadIsoPosition(startPosition, GetIsoPosition(position), isRoad);
    }

    /// <summary>
    /// Finds a walkable cell near targetIsoPosition but ranks candidates by distance to
    /// startPosition. With isRoad, cells with ExtraCost above zero are dropped from each ring. The
    /// search then goes on outward until a zero-cost walkable cell is found or 14 rings have
    /// passed.
    /// </summary>
    public Vector2Int GetNearValidRoadIsoPosition(Vector3 startPosition, Vector2Int targetIsoPosition, bool isRoad = false)
    {
        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(targetIsoPosition.x, targetIsoPosition.y);
        if (node != null && node.Walkable)
        {
            if (!isRoad || node.ExtraCost <= 0)
            {
                return node.IsoPosition;
            }
        }
        List<ANode> candidates = null;
        int step = 1;
        RectInt searchRect = new RectInt(targetIsoPosition.x, targetIsoPosition.y, targetIsoPosition.x, targetIsoPosition.y);
        while (step < 15)
        {
            searchRect.x = targetIsoPosition.x - step;
            searchRect.y = targetIsoPosition.y - step;
            searchRect.width = targetIsoPosition.x + step;
            searchRect.height = targetIsoPosition.y + step;
            for (int i = searchRect.x; i <= searchRect.width; i++)
            {
                for (int j = searchRect.y; j <= searchRect.height; j++)
                {
                    ANode searchNode = Model<MapModel, MapModelEventType>.Instance.GetNode(i, j);
                    if (i == searchRect.x || j == searchRect.y || i == searchRect.width || j == searchRect.height)
                    {
                        if (searchNode != null && searchNode.Walkable)
                        {
                            if (candidates == null)
                            {
                                candidates = new List<ANode>();
                            }
                            candidates.Add(searchNode);
                        }
                    }
                }
            }

            // candidates carries over from earlier rings. A ring that filters down to nothing
            // leaves an empty list, which the next ring adds to.
            if (candidates != null)
            {
                if (isRoad)
                {
                    for (int i = candidates.Count - 1; i >= 0; i--)
                    {
                        if (candidates[i].ExtraCost > 0)
                        {
                            candidates.RemoveAt(i);
                        }
                    }
                }

                if (candidates.Count > 0)
                {
                    break;
                }
            }

            step++;
        }

        if (candidates != null && candidates.Count > 0)
        {
            for (int i = 0; i < candidates.Count; i++)
            {
                ANode searchNode = candidates[i];
                // TempDistance is refreshed from startPosition on every candidate before Sort,
                // which orders them by ANode's own comparison.
                searchNode.TempDistance = VectorUtils.Distance(startPosition, searchNode.Position);
            }
            candidates.Sort();
            return candidates[0].IsoPosition;
        }

        return targetIsoPosition;
    }

    /// <summary>
    /// Runs A* between the cells under the two world points and converts the node path to
    /// waypoints. isNear is passed to A*. With isNear, the exact endPosition is appended after the
    /// last cell centre, so the mover ends on the requested point rather than on the cell. Returns
    /// null when A* finds no path.
    /// </summary>
    public List<Vector3> FindPath(Vector3 startPosition, Vector3 endPosition, bool isSmooth = true, bool isOffset = true, bool isNear = true)
    {
        List<ANode> path = Model<MapModel, MapModelEventType>.Instance.AStar.FindPath(GetIsoPosition(startPosition), GetIsoPosition(endPosition), isNear);
        if (path != null)
        {
            List<Vector3> simplePath = GetSimplePath(startPosition, path, isSmooth, isOffset);
            if (simplePath != null && isNear)
            {
                simplePath.Add(endPosition);
            }
            return simplePath;
        }
        return null;
    }

    /// <summary>
    /// The start cell is converted to its world centre so that GetSimplePath can compute its offset
    /// from it.
    /// </summary>
    public List<Vector3> FindPath(Vector2Int startIsoPosition, Vector2Int endIsoPosition, bool isSmooth = true, bool isOffset = true)
    {
        return FindPath(GetWorldPosition(startIsoPosition), endIsoPosition, isSmooth, isOffset);
    }

    public List<Vector3> FindPath(Vector3 startPosition, Vector2Int endIsoPosition, bool isSmooth = true, bool isOffset = true)
    {
        Vector2Int startIsoPosition = GetIsoPosition(startPosition);
        // A* is called with false here and no end point is appended, so the path ends on the
        // target cell.
        List<ANode> path = Model<MapModel, MapModelEventType>.Instance.AStar.FindPath(startIsoPosition, endIsoPosition, false);

        if (path != null)
        {
            return GetSimplePath(startPosition, path, isSmooth, isOffset);
        }
        return null;
    }

    #region GetSimplePath
    /// <summary>
    /// Turns a node path into world waypoints, shifting every waypoint by the same offset. That
    /// offset is the direction from the centre of the mover's current cell to the first node,
    /// scaled by a random length from MapUtils. When the mover's cell is the first node, the
    /// direction is zero and normalized returns zero, so no offset applies. path must hold at least
    /// one node.
    /// </summary>
    private List<Vector3> GetSimplePath(Vector3 nowPosition, List<ANode> path, bool isSmooth, bool isOffset = true)
    {
        List<Vector3> simplePath = new List<Vector3>();
        // A one-node path that already sits at the mover's position needs only the current
        // position.
        if (path.Count == 1)
        {
            if (VectorUtils.Distance(nowPosition, path[0].Position) <= 0)
            {
                simplePath.Add(nowPosition);
                return simplePath;
            }
        }
        Vector2Int isoPosition = GetIsoPosition(nowPosition);
        Vector3 offsetOrigin = GetWorldPosition(isoPosition);
        Vector3 originPosition = path[0].Position;
        Vector3 offset = isOffset ? (originPosition - offsetOrigin).normalized * MapUtils.GetRandomMoveOffset() : Vector3.zero;

        if (!isSmooth)
        {
            for (int i = 0; i < path.Count; i++)
            {
                simplePath.Add(path[i].Position + offset);
            }
            return simplePath;
        }

        if (path.Count == 2)
        {
            simplePath.Add(path[0].Position + offset);
            simplePath.Add(path[1].Position + offset);
            return simplePath;
        }

        simplePath.Add(path[0].Position + offset);
        int pathCount = path.Count;
        for (int i = 0; i < pathCount; i++)
        {
            // Inner nodes are kept only where the previous and next nodes differ in both x and y.
            // Example: (0,0),(1,0),(2,0) drops (1,0) as a straight run, while (0,0),(1,0),(1,1)
            // keeps (1,0) as a turn. A diagonal run (0,0),(1,1),(2,2) also keeps (1,1).
            if (i > 0 && i < pathCount - 1)
            {
                ANode last = path[i - 1];
                ANode next = path[i + 1];
                if (last.x != next.x && last.y != next.y)
                {
                    simplePath.Add(path[i].Position + offset);
                }
            }
        }
        simplePath.Add(path[path.Count - 1].Position + offset);
        return simplePath;
    }
    #endregion
    /// <summary>
    /// Builds a wandering path of the given step length. If the actor is not already on the nearest
    /// low-cost cell, it first takes an A* path there and then appends the stroll from that cell. A
    /// failed approach returns null, while a failed stroll still returns the approach path.
    /// </summary>
    public List<ANode> FindStrollPath(Vector3 startPosition, int step)
    {
        Vector2Int startIsoPosition = GetIsoPosition(startPosition);
        Vector2Int nearValidRoadPosition = GetNearValidRoadIsoPosition(startPosition, true);
        if (Vector2Int.Distance(startIsoPosition, nearValidRoadPosition) > 0)
        {
            List<ANode> nearPath = Model<MapModel, MapModelEventType>.Instance.AStar.FindPath(startIsoPosition, nearValidRoadPosition, false);
            if (nearPath == null || nearPath.Count <= 0)
            {
                return null;
            }

            List<ANode> tempPath = new List<ANode>();
            tempPath.AddRange(nearPath);
            List<ANode> roadPath = Model<MapModel, MapModelEventType>.Instance.AStar.FindStrollPath(nearValidRoadPosition, step);
            if (roadPath != null)
            {
                tempPath.AddRange(roadPath);
            }
            return tempPath;
        }
        return Model<MapModel, MapModelEventType>.Instance.AStar.FindStrollPath(startIsoPosition, step);
    }

    public Vector2Int GetIsoPositionFromMousePosition(Vector3 position)
    {
        // z is forced onto the tilemap's plane before WorldToCell, so the cell is read on that
        // plane rather than at camera depth.
        Vector3 worldPositionWithZ = Camera.ScreenToWorldPoint(position);
        worldPositionWithZ.z = Model<MapModel, MapModelEventType>.Instance.Tilemap.transform.position.z;
        return IsometricUtils.Vector3IntToVector2Int(Model<MapModel, MapModelEventType>.Instance.Tilemap.WorldToCell(worldPositionWithZ));
    }

    public Vector2Int GetIsoPosition(Vector3 position)
    {
        position.z = Model<MapModel, MapModelEventType>.Instance.Tilemap.transform.position.z;
        return IsometricUtils.Vector3IntToVector2Int(Model<MapModel, MapModelEventType>.Instance.Tilemap.WorldToCell(position));
    }

    /// <summary>
    /// -1 means no map data is loaded; otherwise this is the number of parts of type Enabled.
    /// </summary>
    public int MapPartEnableAmount
    {
        get
        {
            if (Model<MapModel, MapModelEventType>.Instance.MapVo == null)
            {
                return -1;
            }
            int count = 0;
            List<MapPartVo> partVoList = Model<MapModel, MapModelEventType>.Instance.MapVo.MapParts;
            for (int i = 0, max = partVoList.Count; i < max; i++)
            {
                if (partVoList[i].Type == MapPartType.Enabled)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public ANode[] NodeStore
    {
        get { return Model<MapModel, MapModelEventType>.Instance.AStar.NodeStore; }
    }

    /// <summary>
    /// Cells outside the map are not walkable.
    /// </summary>
    public bool IsWalkabled(int x, int y)
    {
        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(x, y);
        if (node != null && node.Walkable)
        {
            return true;
        }
        return false;
    }

    #region Unit
    /// <summary>
    /// Every unit on the map, keyed by Id; RemoveUnit and ClearUnitStore recover units from here to
    /// the pool.
    /// </summary>
    private Dictionary<long, IUnit> m_UnitStore = new Dictionary<long, IUnit>();
    /// <summary>
    /// Subset of units with isCareUnitRemove set. Each is told to drop its links to any unit that
    /// RemoveUnit takes off the map.
    /// </summary>
    private Dictionary<long, IUnit> m_CareRemoveUnitStore = new Dictionary<long, IUnit>();
    /// <summary>
    /// Timer ids from InitMapActors, cancelled by ClearUnitStore.
    /// </summary>
    private List<uint> m_DelayExitHomeList = new List<uint>();

    public void ShowActors()
    {
        Dictionary<long, IUnit>.Enumerator itu = m_UnitStore.GetEnumerator();
        while (itu.MoveNext())
        {
            if (MapUtils.IsActor(itu.Current.Value.UnitType))
            {
                IActor actor = itu.Current.Value as IActor;
                if (actor != null)
                {
                    // Actors inside a building (EntryBuildId above zero) stay hidden, whereas
                    // HideActors below hides every actor.
                    if (actor.EntryBuildId <= 0)
                    {
                        actor.Visible = true;
                    }
                }
            }
        }
        itu.Dispose();
    }

    public void HideActors()
    {
        Dictionary<long, IUnit>.Enumerator itu = m_UnitStore.GetEnumerator();
        while (itu.MoveNext())
        {
            if (MapUtils.IsActor(itu.Current.Value.UnitType))
            {
                IActor actor = itu.Current.Value as IActor;
                if (actor != null)
                {
                    actor.Visible = false;
                }
            }
        }
        itu.Dispose();
    }

    public Vector3 GetWorldPosition(Vector2Int isoPosition)
    {
        return IsometricUtils.GetWorldPosition(isoPosition, true);
    }

    /// <summary>
    /// 主摄像机
    /// </summary>
    public Camera Camera
    {
        get { return Singleton<CameraManager>.Instance.Camera; }
    }

    public void DispatchEventToActors(ActorProType proEvent)
    {
        Dictionary<long, IUnit>.Enumerator itu = m_UnitStore.GetEnumerator();
        while (itu.MoveNext())
        {
            if (MapUtils.IsActor(itu.Current.Value.UnitType))
            {
                (itu.Current.Value as IActor).DispatchEvent(proEvent, null);
            }
        }
        itu.Dispose();
    }

    /// <summary>
    /// 添加单位
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="addToStore"></param>
    public void AddUnit(IUnit unit, bool addToStore = true)
    {
        // A duplicate Id is not stored again, but the layer and parent are still set. With
        // addToStore false, the unit is only placed on layer 10 under the transform for its type.
        if (addToStore && !m_UnitStore.ContainsKey(unit.Id))
        {
            m_UnitStore.Add(unit.Id, unit);
            if (unit.isCareUnitRemove && !m_CareRemoveUnitStore.ContainsKey(unit.Id))
            {
                m_CareRemoveUnitStore.Add(unit.Id, unit);
            }
        }
        // Layer 10 is the same layer AddTempBuild uses.
        unit.Layer = 10;
        unit.DisplayObject.transform.SetParent(MapUtils.GetUnitTransform(unit.UnitType));
    }

    /// <summary>
    /// 移除单位
    /// </summary>
    /// <param name="id"></param>
    public void RemoveUnit(long id, bool isDestroy = false)
    {
        // An unknown id does nothing.
        IUnit unit = GetUnit(id);
        if (unit != null)
        {
            RemoveUnit(unit, isDestroy);
        }
    }

    /// <summary>
    /// 移除单位
    /// </summary>
    /// <param name="unit"></param>
    public void RemoveUnit(IUnit unit, bool isDestroy = false)
    {
        // A unit missing from the store is left untouched and is not recovered, even with
        // isDestroy.
        if (m_UnitStore.ContainsKey(unit.Id))
        {
            m_UnitStore.Remove(unit.Id);
            // The unit is taken out of the care store first, so the loop below never asks it to
            // drop itself.
            if (m_CareRemoveUnitStore.ContainsKey(unit.Id))
            {
                m_CareRemoveUnitStore.Remove(unit.Id);
            }
            Dictionary<long, IUnit>.Enumerator itu = m_CareRemoveUnitStore.GetEnumerator();
            while (itu.MoveNext())
            {
                itu.Current.Value.RemoveBattleRelation(unit.Id);
                itu.Current.Value.RemoveRangeTarget(unit);

            }
            itu.Dispose();
            // Only with isDestroy does the unit go back to the pool.
            if (isDestroy)
            {
                Singleton<PoolManager>.Instance.Recover(unit);
            }
        }
    }

    /// <summary>
    /// Unlike RemoveUnit, this keeps the unit registered along with its battle relations. Only the
    /// other care units drop it as a range target.
    /// </summary>
    public void RemoveUnitFromOtherRange(IUnit unit)
    {
        if (m_UnitStore.ContainsKey(unit.Id))
        {
            Dictionary<long, IUnit>.Enumerator itu = m_CareRemoveUnitStore.GetEnumerator();
            while (itu.MoveNext())
            {
                if (itu.Current.Value.Id != unit.Id)
                {
                    itu.Current.Value.RemoveRangeTarget(unit);
                }
            }
            itu.Dispose();
        }
    }

    public void AddTempBuild(GameObject build)
    {
        build.gameObject.layer = 10;
        build.gameObject.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.BuildTransform);
    }

    public void RemoveTempBuild(BuildProxy build)
    {
    }

    public Vector2Int GetValidBuildIsoPosition(Vector3 position, bool IsConnectRoad = true)
    {
        Vector2Int startIsoPosition = GetIsoPosition(position);
        return GetValidBuildIsoPosition(startIsoPosition, IsConnectRoad);
    }

    public Vector2Int GetValidBuildIsoPosition(Vector2Int startIsoPosition, bool IsConnectRoad = true)
    {
        // The start cell wins if it is buildable and, when IsConnectRoad is set, next to a road.
        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(startIsoPosition.x, startIsoPosition.y);
        if (node != null && node.Buildable)
        {
            if (!IsConnectRoad)
            {
                return node.IsoPosition;
            }
            else if (IsConnectRoad && IsPositionAroundRoad(node.IsoPosition))
            {
                return node.IsoPosition;
            }
        }
        int step = 1;
        RectInt searchRect = new RectInt(startIsoPosition.x, startIsoPosition.y, startIsoPosition.x, startIsoPosition.y);
        while (step < 15)
        {
            searchRect.x = startIsoPosition.x - step;
            searchRect.y = startIsoPosition.y - step;
            searchRect.width = startIsoPosition.x + step;
            searchRect.height = startIsoPosition.y + step;
            // Returns the first acceptable border cell in scan order (x ascending, then y
            // ascending), not the nearest one. For example, at step 1 around (10,10), cell (9,9)
            // is tried before (11,10). Falls back to the start cell after 14 rings.
            for (int i = searchRect.x; i <= searchRect.width; i++)
            {
                for (int j = searchRect.y; j <= searchRect.height; j++)
                {
                    ANode searchNode = Model<MapModel, MapModelEventType>.Instance.GetNode(i, j);
                    if (i == searchRect.x || j == searchRect.y || i == searchRect.width || j == searchRect.height)
                    {
                        if (searchNode != null && searchNode.Buildable)
                        {
                            if (!IsConnectRoad)
                            {
                                return searchNode.IsoPosition;
                            }
                            else if (IsConnectRoad && IsPositionAroundRoad(searchNode.IsoPosition))
                            {
                                return searchNode.IsoPosition;
                            }
                        }
                    }
                }
            }
            step++;
        }

        return startIsoPosition;
    }

    /// <summary>
    /// A cell counts as next to a road when any neighbour in MapType.FourDirection has a tile whose
    /// rule type is Road.
    /// </summary>
    private bool IsPositionAroundRoad(Vector2Int isoPosition)
    {
        int max = MapType.FourDirection.Length;
        for (int i = 0; i < max; i++)
        {
            Vector2Int position = isoPosition + MapType.FourDirection[i];
            MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(position.x, position.y);
            if (tile != null && tile.RuleType == TileRuleType.Road)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks a random edge part for the given direction, then a random edge tile inside its
    /// PartRect, where xMax and yMax are exclusive. Every cell in that rect must have a tile,
    /// because IsEdge is read without a null check.
    /// </summary>
    public Vector2Int GetRandomDirEdge(TownDirType type)
    {
        List<MapTile> tiles = new List<MapTile>();
        MapPartVo partVo = RandomUtils.GetRandomElm(Model<MapModel, MapModelEventType>.Instance.GetDirPartEdges(type));
        for (int i = partVo.PartRect.xMin; i < partVo.PartRect.xMax; i++)
        {
            for (int j = partVo.PartRect.yMin; j < partVo.PartRect.yMax; j++)
            {
                MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(i, j);
                if (tile.IsEdge)
                {
                    tiles.Add(tile);
                }
            }
        }
        MapTile danjia = RandomUtils.GetRandomElm(tiles);
        return danjia.IsoPosition;
    }

    public IUnit GetUnit(long id)
    {
        if (m_UnitStore.ContainsKey(id))
        {
            return m_UnitStore[id];
        }
        return null;
    }

    public T GetUnit<T>(long id) where T : IUnit
    {
        if (m_UnitStore.ContainsKey(id))
        {
            // The cast throws InvalidCastException when the stored unit is not a T; a missing id
            // returns default(T).
            return (T)m_UnitStore[id];
        }
        return default(T);
    }

    public bool HasUnit(long id)
    {
        return m_UnitStore.ContainsKey(id);
    }

    /// <summary>
    /// 清除单位
    /// </summary>
    public void ClearUnitStore(bool isDestroy = false)
    {
        // Pending exit timers are cancelled first so DelayExitHome cannot run on actors recovered
        // below.
        if (m_DelayExitHomeList.Count > 0)
        {
            for (int i = 0; i < m_DelayExitHomeList.Count; i++)
            {
                Singleton<TimerHeap>.Instance.RemoveTimer(m_DelayExitHomeList[i]);
            }
            m_DelayExitHomeList.Clear();
        }
        m_CareRemoveUnitStore.Clear();
        if (m_UnitStore.Count > 0)
        {
            Dictionary<long, IUnit>.Enumerator itu = m_UnitStore.GetEnumerator();
            while (itu.MoveNext())
            {
                // Every unit is returned to the pool whatever isDestroy holds, and both registries
                // end empty.
                Singleton<PoolManager>.Instance.Recover(itu.Current.Value);
            }
            itu.Dispose();
            m_UnitStore.Clear();
        }
    }
    public void UpdateActorAi(params UnitType[] types)
    {
        if (m_UnitStore != null)
        {
            Dictionary<long, IUnit>.Enumerator itu = m_UnitStore.GetEnumerator();
            // A null or empty types list updates the AI of every unit; otherwise only units whose
            // UnitType is listed are updated.
            if (types == null || types.Length == 0)
            {
                while (itu.MoveNext())
                {
                    itu.Current.Value.UpdateAi();
                }
            }
            else
            {
                while (itu.MoveNext())
                {
                    if (types.Contains(itu.Current.Value.UnitType))
                    {
                        itu.Current.Value.UpdateAi();
                    }
                }
            }
            itu.Dispose();
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy. Callers' changes alter the registry, and changing
    /// it while one of these loops enumerates throws.
    /// </summary>
    public Dictionary<long, IUnit> GetUnitStore()
    {
        return m_UnitStore;
    }
    #endregion
}
