/*
 * Runs road-placement mode. A single preview road proxy follows either the screen-centre tile
 * (camera mode) or the cursor while it is held on the preview (mouse mode). A second tap on the
 * preview's tile anchors a fill, which lays temporary road proxies along an L-shaped path toward
 * wherever the preview moves next. StartBuildRoad must run first: it sets the building menu state,
 * switches input to road preview, hides actors and pauses updates. CancelBuildRoad restores each
 * of these. OnUpdate redraws only when the tracked tile changes, the mouse callbacks switch the
 * dragging, filling and drag-mode flags, PutBuild charges gold and writes road tiles, and Cost
 * repeats PutBuild's sum for display.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildRoadManager : Singleton<BuildRoadManager>, IInputHandler {

    /// <summary>
    /// Guards StartBuildRoad against running twice; only CancelBuildRoad clears it.
    /// </summary>
    private bool m_IsRunning;

    private Vector2Int m_CurMoveIsoPosition;    //当前移动的格子坐标
    /// <summary>
    /// Compared against the current tile so OnUpdate works only once per tile change.
    /// </summary>
    private Vector2Int m_LastMoveIsoPosition;   //上一个移动的格子坐标
    /// <summary>
    /// Screen-centre tile recorded when the mouse is released. In mouse mode OnUpdate treats any
    /// later difference from it as a camera pan.
    /// </summary>
    private Vector2Int m_ReleaseDragCenterPosition; //放下的中心点
    /// <summary>
    /// Anchor tile of the fill path, set by the tap that enters fill mode.
    /// </summary>
    private Vector2Int m_StartFillRoadIsoPosition; //开始填充道路的格子坐标

    /// <summary>
    /// Created on the first StartBuildRoad and reused by later sessions; CancelBuildRoad only hides
    /// it.
    /// </summary>
    private BuildProxy m_DraggingProxy;

    /// <summary>
    /// Chosen together with the preview proxy, so it is looked up once, on the first start.
    /// </summary>
    private Map.BuildConfigLO m_RoadLo;

    /// <summary>
    /// Camera: the preview tracks the screen centre. Mouse: the preview tracks the cursor while
    /// dragging, and otherwise stays put until the camera moves.
    /// </summary>
    private InputBuildDragMode m_DragMode;
    private bool m_IsDragging;  //长按时候开始移动
    private bool m_IsFilling;   //是否正在填充道路


    /// <summary>
    /// Pool grown on demand by GetTempRoadProxy. Between fills its proxies are made transparent
    /// rather than removed, and they are destroyed only on cancel.
    /// </summary>
    private List<BuildProxy> m_TempRoads = new List<BuildProxy>(); //临时的道路建筑

    /// <summary>
    /// Also read by PutBuild and Cost; a non-empty list means a fill is pending.
    /// </summary>
    private List<ANode> m_FillPath; //填充的路径

    /// <summary>
    /// Zero alpha, used to make proxies invisible while keeping them in the pool.
    /// </summary>
    private static readonly Color HideColor = new Color(1f, 1f, 1f, 0f);

    public void StartHandler() {

    }

    public void ExitHandler() {

    }

    public void StartBuildRoad() {
        if (m_IsRunning) {
            return;
        }
        m_IsRunning = true;

        m_IsDragging = false;
        // Far-off sentinel tiles, so the OnUpdate(0) at the end sees a changed tile and places the
        // preview at once.
        m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        m_ReleaseDragCenterPosition = new Vector2Int(9999, 9999);
        m_StartFillRoadIsoPosition = new Vector2Int(9999, 9999);

        Singleton<GameLogicManager>.Instance.SetBuildingMenuState();

        // The road config lookup and proxy setup happen only while no preview exists, so later
        // sessions reuse both.
        if (m_DraggingProxy == null) {
            foreach (Map.BuildConfigLO buildConfig in Map.BuildConfigLO.Dictionary.Values) {
                if (buildConfig.Type == BuildType.Road) {
                    m_RoadLo = buildConfig;
                    break;
                }
            }
            m_DraggingProxy = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
            m_DraggingProxy.gameObject.name = "PreviewRoad";
            BuildVo vo = new BuildVo();
            vo.Id = -1;
            vo.BaseId = m_RoadLo.id;
            vo.IsoPosition = Vector2Int.zero;
            vo.Direction = DirectionType.RightDown;
            m_DraggingProxy.UpdateInfo(vo, true);
        }

        m_DraggingProxy.IsSelectBuild = true;
        m_DraggingProxy.IsShowAffectArea = false;
        m_DraggingProxy.IsShowAttackArea = false;
        m_DraggingProxy.OverlayColor = HideColor;
        m_DraggingProxy.gameObject.SetActive(true);

        Singleton<MapManager>.Instance.AddTempBuild(m_DraggingProxy.gameObject);
        Singleton<InputManager>.Instance.ChangeModel(InputType.RoadPreview);
        Singleton<MapManager>.Instance.HideActors();
        Singleton<UpdateManager>.Instance.Pause();

        // Takes the screen-centre tile. If it has no node or is not buildable, the camera is moved
        // to the tile GetValidBuildIsoPosition returns, so the first preview lands there.
        Vector3 pos = new Vector3(Screen.width*0.5f, Screen.height*0.5f, 0);
        Vector2Int centerIsoPos = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(pos);
        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(centerIsoPos);
        if (node == null || !node.Buildable) {
            Vector2Int isoPos = Singleton<MapManager>.Instance.GetValidBuildIsoPosition(centerIsoPos, true);
            Vector3 centerPos = Singleton<MapManager>.Instance.GetWorldPosition(isoPos);
            Singleton<CameraManager>.Instance.SetPositionTo(centerPos.x, centerPos.y);
        }

        // Mouse mode left over from a previous session is reset, so the preview starts by
        // following the screen centre.
        m_DragMode = InputBuildDragMode.Camera;

        OnUpdate(0);
    }

    public void OnUpdate(float deltaTime) {
        if (m_DraggingProxy == null) {
            return;
        }
        if (m_DraggingProxy != null) {
            // In mouse mode without a drag, the preview stays on the tapped tile. Once the centre
            // tile differs from m_ReleaseDragCenterPosition, only the mode flips here;
            // m_CurMoveIsoPosition is not refreshed, so the preview starts following the centre on
            // the next call.
            switch (m_DragMode) {
                case InputBuildDragMode.Mouse:
                    if (!m_IsDragging) {
                        //单击模式下拖动相机后回到预览道路操作
                        if (Vector2Int.Distance(Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0)), m_ReleaseDragCenterPosition) > 0) {
                            m_DragMode = InputBuildDragMode.Camera;
                        }
                        else {
                            return;
                        }
                    }
                    else {
                        m_CurMoveIsoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
                    }
                    break;
                default:
                    m_CurMoveIsoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
                    break;
            }
            // Exact tile equality, since integer tile distances are 0 or at least 1. Skipping here
            // stops the sound and redraw repeating on a tile the preview already occupies.
            if (Vector2Int.Distance(m_CurMoveIsoPosition, m_LastMoveIsoPosition) <= 0) {
                return;
            }
            m_LastMoveIsoPosition = m_CurMoveIsoPosition;

            // The fill is redrawn before the node check. If the end tile is off-map, GetValidPath
            // returns null and every temp road stays hidden.
            if (m_IsFilling) {
                FillPreviewRoad(m_StartFillRoadIsoPosition, m_CurMoveIsoPosition);
            }

            ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(m_CurMoveIsoPosition);
            if (node == null) {
                m_DraggingProxy.gameObject.SetActive(false);
                return;
            }

            m_DraggingProxy.gameObject.SetActive(true);
            // No move sound while the camera is mid-transition.
            if (!Singleton<CameraManager>.Instance.IsTransition) {
                Singleton<AudioManager>.Instance.PlaySound("Build_Move");
            }

            m_DraggingProxy.IsoPosition = m_CurMoveIsoPosition;
            // Lets listeners re-read Cost for the new position.
            Model<BuildModel, BuildModelEventType>.Instance.DispatchEvent(BuildModelEventType.PreviewCostUpdate, null);

            // Tint chosen by node.Type, while fill tinting and PutBuild's tile writes use
            // node.Buildable.
            if (node.Type == AStarNodeState.Buildable) {
                m_DraggingProxy.SelectRenderOverlyColor = Color.green;
            }
            else {
                m_DraggingProxy.SelectRenderOverlyColor = Color.red;
            }
        }
    }

    /// <summary>
    /// 填充预览道路
    /// </summary>
    /// <param name="startIsoPosition"></param>
    /// <param name="endIsoPosition"></param>
    private void FillPreviewRoad(Vector2Int startIsoPosition, Vector2Int endIsoPosition) {
        // All pooled proxies are hidden first, so leftovers from a longer earlier path do not stay
        // visible.
        ClearTempRoads(false);

        m_FillPath = GetValidPath(startIsoPosition, endIsoPosition);
        if (m_FillPath != null && m_FillPath.Count > 0) {
            // The last path node is skipped because the preview proxy stands on the end tile.
            // Example: start (2,3), end (5,3) gives 4 nodes, with temp roads on (2,3), (3,3),
            // (4,3) and the preview on (5,3). A one-node path (start equals end) still draws one
            // temp road.
            int count = m_FillPath.Count > 1 ? m_FillPath.Count - 1 : m_FillPath.Count;
            for (int i = 0; i < count; i++) {
                ANode node = m_FillPath[i];
                BuildProxy proxy = GetTempRoadProxy(i);
                proxy.IsoPosition = node.IsoPosition;
                proxy.OverlayColor = node.Buildable ? Color.white : Color.red;
            }
        }
    }

    /// <summary>
    /// 获取有效的路径
    /// </summary>
    /// <param name="startIsoPosition"></param>
    /// <param name="endIsoPosition"></param>
    /// <returns></returns>
    private List<ANode> GetValidPath(Vector2Int startIsoPosition, Vector2Int endIsoPosition) {
        // Builds an L-shaped path: first along the axis with the larger distance, then along the
        // other. Example: start (0,0), end (3,-1) steps x to (1,0), (2,0), (3,0), then y to
        // (3,-1), giving 5 nodes including the start. Equal distances, including zero, take the
        // y-first branch. Any missing node, the start included, makes the whole result null.
        int disX = endIsoPosition.x - startIsoPosition.x;
        int disY = endIsoPosition.y - startIsoPosition.y;

        List<ANode> path = new List<ANode>();
        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(startIsoPosition);
        if (node != null) {
            path.Add(node);
        }
        else {
            return null;
        }
        Vector2Int tmpIso = Vector2Int.zero;
        if (Mathf.Abs(disX) > Mathf.Abs(disY)) {
            // Unit step of +1, -1, or 0 when there is no distance on this axis.
            int addValX = disX != 0 ? disX / Mathf.Abs(disX) : 0;
            while (disX != 0) {
                disX -= addValX;
                tmpIso.x += addValX;
                node = Model<MapModel, MapModelEventType>.Instance.GetNode(startIsoPosition + tmpIso);
                if (node != null) {
                    path.Add(node);
                }
                else {
                    return null;
                }
            }
            int addValY = disY != 0 ? disY / Mathf.Abs(disY) : 0;
            while (disY != 0) {
                disY -= addValY;
                tmpIso.y += addValY;
                node = Model<MapModel, MapModelEventType>.Instance.GetNode(startIsoPosition + tmpIso);
                if (node != null) {
                    path.Add(node);
                }
                else {
                    return null;
                }
            }
        }
        else {
            int addValY = disY != 0 ? disY / Mathf.Abs(disY) : 0;
            while (disY != 0) {
                disY -= addValY;
                tmpIso.y += addValY;
                node = Model<MapModel, MapModelEventType>.Instance.GetNode(startIsoPosition + tmpIso);
                if (node != null) {
                    path.Add(node);
                }
                else {
                    return null;
                }
            }
            int addValX = disX != 0 ? disX / Mathf.Abs(disX) : 0;
            while (disX != 0) {
                disX -= addValX;
                tmpIso.x += addValX;
                node = Model<MapModel, MapModelEventType>.Instance.GetNode(startIsoPosition + tmpIso);
                if (node != null) {
                    path.Add(node);
                }
                else {
                    return null;
                }
            }
        }
        return path;
    }

    /// <summary>
    /// 获取临时道路代理(自动补充缺失的)
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private BuildProxy GetTempRoadProxy(int index) {
        // Grows the pool so that index is valid. Example: Count 2, index 4 gives addCount 3, and
        // the pool reaches 5.
        if (m_TempRoads.Count <= index) {
            int addCount = index - m_TempRoads.Count + 1;
            for (int i = 0; i < addCount; i++) {
                BuildVo vo = new BuildVo();
                vo.Id = -1;
                vo.BaseId = m_RoadLo.id;
                vo.IsoPosition = Vector2Int.zero;
                vo.Direction = DirectionType.RightDown;
                BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
                proxy.gameObject.name = "TempRoad" + index;
                Singleton<MapManager>.Instance.AddTempBuild(proxy.DisplayObject);
                proxy.UpdateInfo(vo, true);
                proxy.IsShowAffectArea = false;
                proxy.IsShowAttackArea = false;
                m_TempRoads.Add(proxy);
            }
        }
        BuildProxy tempProxy = m_TempRoads[index];
        // Resets the tint to visible white; FillPreviewRoad then overrides it with red for
        // unbuildable tiles.
        tempProxy.OverlayColor = Color.white;
        return tempProxy;
    }

    /// <summary>
    /// 清理临时道路
    /// </summary>
    /// <param name="isDestroy"></param>
    private void ClearTempRoads(bool isDestroy) {
        if (m_TempRoads.Count > 0) {
            for (int i = 0; i < m_TempRoads.Count; i++) {
                var proxy = m_TempRoads[i];
                // With isDestroy set, each proxy is recovered and destroyed and the pool is
                // emptied. Otherwise proxies are only made transparent for reuse.
                if (isDestroy) {
                    proxy.Recover();
                    GameObject.Destroy(proxy);
                }
                else {
                    proxy.OverlayColor = HideColor;
                }
            }
            if (isDestroy) {
                m_TempRoads.Clear();
            }
        }
    }

    public void PutBuild() {
        // Two branches: place the whole pending fill path, or place a single tile under the
        // preview.
        if (m_FillPath != null && m_FillPath.Count > 0) {
            // Each node whose Type is Buildable costs one BuildCost. Example: a 5-node path with 3
            // such nodes at BuildCost 10 costs 30. If gold is short, nothing on the path is
            // placed.
            int cost = 0;
            for (int i = 0; i < m_FillPath.Count; i++) {
                ANode node = m_FillPath[i];
                if (node.Type == AStarNodeState.Buildable) {
                    cost += m_RoadLo.BuildCost;
                }
            }
            if (Model<WalletModel, WalletModelEvent>.Instance.Gold < cost) {
                Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }
            // The cost popup appears at the preview's tile and only for a non-zero cost.
            if (cost != 0) {
                RewardPopArgs rewardPopArgs = ActorProUtils.GetRewardPopArgs("BuildRoad", RewardType.Gold, -cost, null, false);
                if (rewardPopArgs != null) {
                    Singleton<RewardPopManager>.Instance.PlayPop(rewardPopArgs, Singleton<MapManager>.Instance.GetWorldPosition(m_DraggingProxy.IsoPosition));
                }
            }
            Singleton<AudioManager>.Instance.PlaySound("Build_Put");
            Model<WalletModel, WalletModelEvent>.Instance.Gold -= cost;
            // The log receives the same negative amount as the wallet deduction.
            Model<UserModel, UserModelEventType>.Instance.AddBuildCostLog(-cost);
            for (int i = 0; i < m_FillPath.Count; i++) {
                ANode node = m_FillPath[i];
                // Only nodes with Buildable set become road tiles; the rest are passed over free
                // of charge.
                if (node.Buildable) {
                    Singleton<MapManager>.Instance.FillMapTile(node.IsoPosition, TileRuleType.Road, AStarNodeState.Walkable);
                }
            }
            // Ends the fill. The temp roads are hidden but kept pooled for the next fill.
            m_FillPath = null;
            m_IsFilling = false;
            ClearTempRoads(false);
            return;
        }

        // Single-tile placement at the preview. The preview stays active afterwards, so further
        // tiles can be placed.
        if (m_DraggingProxy != null) {
            ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(m_DraggingProxy.IsoPosition);
            if (node != null && node.Buildable) {
                if (Model<WalletModel, WalletModelEvent>.Instance.Gold < m_RoadLo.BuildCost) {
                    Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                    return;
                }
                if (m_RoadLo.BuildCost != 0) {
                    RewardPopArgs rewardPopArgs = ActorProUtils.GetRewardPopArgs("BuildRoad", RewardType.Gold, -m_RoadLo.BuildCost, null, false);
                    if (rewardPopArgs != null) {
                        Singleton<RewardPopManager>.Instance.PlayPop(rewardPopArgs, Singleton<MapManager>.Instance.GetWorldPosition(m_DraggingProxy.IsoPosition));
                    }
                }
                Singleton<AudioManager>.Instance.PlaySound("Build_Put");
                Model<WalletModel, WalletModelEvent>.Instance.Gold -= m_RoadLo.BuildCost;
                Model<UserModel, UserModelEventType>.Instance.AddBuildCostLog(-m_RoadLo.BuildCost);
                Singleton<MapManager>.Instance.FillMapTile(node.IsoPosition, TileRuleType.Road, AStarNodeState.Walkable);
                m_FillPath = null;
                m_IsFilling = false;
                ClearTempRoads(false);
            }
        }
    }

    public void OnMouseRightUpAnyWhere() {

    }

    public void OnMouseLeftUp() {
        //没有拖动，表示单点预览，然后可以进行填充
        if (!m_IsDragging) {
            Vector2Int tapIsoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
            // A tap is compared with the preview's own tile to tell a tap on the preview from a
            // tap elsewhere.
            Vector2Int dragIsoPosition = m_DraggingProxy.IsoPosition;
            //没有拖动预览道路代理，可以进行填充或者真正的放置建筑操作
            if (dragIsoPosition.Equals(tapIsoPosition)) {
                //已经是填充状态了，再次单点，会直接放置建筑
                if (m_IsFilling) {
                    // The fill state is reset here as well, because PutBuild returns before
                    // clearing it when gold is short.
                    PutBuild();
                    m_IsFilling = false;
                    m_FillPath = null;
                }
                else {
                    //否则是进入预览填充状态
                    m_IsFilling = true;
                    // The anchor equals the tapped tile, so the first fill preview is a single
                    // temp road under the preview.
                    m_StartFillRoadIsoPosition = tapIsoPosition;
                    FillPreviewRoad(m_StartFillRoadIsoPosition, tapIsoPosition);
                    Singleton<AudioManager>.Instance.PlaySound("Build_Put");
                }
            }
            //拖动了预览道路代理，可以看下要不要取消掉填充预览
            else {
                if (m_IsFilling) {
                    m_FillPath = null;
                    m_IsFilling = false;
                    ClearTempRoads(false);
                }
                // A tap elsewhere moves the preview straight to the tapped tile; an off-map tap
                // only hides it.
                ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(tapIsoPosition);
                if (node == null) {
                    m_DraggingProxy.gameObject.SetActive(false);
                    return;
                }

                m_DraggingProxy.gameObject.SetActive(true);
                m_DraggingProxy.IsoPosition = tapIsoPosition;
                Model<BuildModel, BuildModelEventType>.Instance.DispatchEvent(BuildModelEventType.PreviewCostUpdate, null);

                if (node.Type == AStarNodeState.Buildable) {
                    m_DraggingProxy.SelectRenderOverlyColor = Color.green;
                }
                else {
                    m_DraggingProxy.SelectRenderOverlyColor = Color.red;
                }
                // Switching to mouse mode with the current centre recorded keeps the preview on
                // the tapped tile until the camera is panned.
                m_ReleaseDragCenterPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
                m_DragMode = InputBuildDragMode.Mouse;
            }
        }
        else {
            // Ends a drag of the preview and records the centre, so a later camera pan can be
            // detected in OnUpdate.
            m_ReleaseDragCenterPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            m_IsDragging = false;
        }
    }

    public void OnMouseLeftUpAnyWhere() {
        if (m_IsDragging) {
            // A release outside the handled area still ends a drag, the same way OnMouseLeftUp
            // does.
            m_ReleaseDragCenterPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            m_IsDragging = false;
        }
    }

    public void OnMouseLeftDown() {
        if (m_DraggingProxy != null) {
            Vector2Int iso = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
            // A drag starts only when the press lands on the preview's tile; presses elsewhere
            // leave m_IsDragging false.
            if (m_DraggingProxy.IsoPosition.Equals(iso)) {
                m_DragMode = InputBuildDragMode.Mouse;
                m_IsDragging = true;
            }
        }
    }

    public bool OnMouseLeftKeepDown() {
        // Reports whether the current hold is dragging the preview.
        return m_IsDragging;
    }


    public void OnMouseRightUp() {
        CancelBuildRoad();
    }

    public void OnMouseRightDown() {

    }

    public void OnMouseRightKeepDown() {

    }

    public void CancelBuildRoad() {

        // The pool is destroyed, while the preview proxy is only hidden so the next StartBuildRoad
        // can reuse it.
        ClearTempRoads(true);
        m_FillPath = null;
        m_IsRunning = false;
        m_IsDragging = false;
        m_IsFilling = false;

        Singleton<InputManager>.Instance.ChangeModel(InputType.Common);
        if (m_DraggingProxy != null) {
            m_DraggingProxy.gameObject.SetActive(false);
        }
        Singleton<GameLogicManager>.Instance.RecoverDefaultMenuState();
        Singleton<MapManager>.Instance.ShowActors();
        Singleton<UpdateManager>.Instance.Resume();
    }

    public string Name {
        // Reads the preview's config, so it needs StartBuildRoad to have created the preview.
        get { return m_DraggingProxy.Lo.Name; }
    }

    public int Cost {
        get {
            // Uses the same per-node sum as PutBuild while a fill path exists.
            if (m_FillPath != null && m_FillPath.Count > 0) {
                int cost = 0;
                for (int i = 0; i < m_FillPath.Count; i++) {
                    ANode node = m_FillPath[i];
                    if (node.Type == AStarNodeState.Buildable) {
                        cost += m_RoadLo.BuildCost;
                    }
                }
                return cost;
            }
            // Without a path, the cost is one road's cost, whether or not the preview's tile is
            // buildable.
            return m_DraggingProxy.Lo.BuildCost;
        }
    }
}
