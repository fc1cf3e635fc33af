/*
 * Runs the wall-placement mode. StartBuildWall pauses updates, hides actors, switches input to the
 * wall preview and shows a preview proxy, and CancelBuildWall undoes all of that. OnUpdate moves
 * the preview to the cell under the screen center (camera mode), or to the cell under the mouse
 * while the preview is dragged, and tints it green or red by whether that cell is buildable. A
 * left click on the preview's own cell starts a fill from there. Later moves draw an L-shaped path
 * of pooled temporary proxies up to the preview, and a second click on the preview pays for the
 * path and lays it through PutWall. The mouse handlers and OnUpdate share state through
 * m_DragMode, m_IsDragging and m_IsFilling, so any change must keep them in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildWallManager : Singleton<BuildWallManager>, IInputHandler
{
    /// <summary>
    /// Fully transparent white, used to hide the preview overlay and the pooled temporary proxies
    /// without deactivating them.
    /// </summary>
    private static readonly Color HideColor = new Color(1f, 1f, 1f, 0f);
    
    /// <summary>
    /// Guards StartBuildWall against re-entry and is cleared only by CancelBuildWall.
    /// </summary>
    private bool m_IsRunning;

    /// <summary>
    /// The cell the preview should sit on this frame, compared with m_LastMoveIsoPosition so that
    /// OnUpdate does work only when the cell changes.
    /// </summary>
    private Vector2Int m_CurMoveIsoPosition;

    private Vector2Int m_LastMoveIsoPosition;

    /// <summary>
    /// The cell under the screen center when the preview was last placed by click or released from
    /// a drag. While in Mouse mode without a drag, OnUpdate falls back to Camera mode once the
    /// center cell differs from it.
    /// </summary>
    private Vector2Int m_ReleaseDragCenterPosition;

    /// <summary>
    /// The first cell of the current fill path, set by the click that starts filling.
    /// </summary>
    private Vector2Int m_StartFillRoadIsoPosition;

    /// <summary>
    /// The single preview proxy. It is created once, reused across sessions, and hidden rather than
    /// destroyed on cancel.
    /// </summary>
    private BuildProxy m_DraggingProxy;

    /// <summary>
    /// The first Wall-type entry found in Map.BuildConfigLO.Dictionary. Its BuildCost is charged
    /// per cell.
    /// </summary>
    private Map.BuildConfigLO m_WallLo;

    private InputBuildDragMode m_DragMode;

    private bool m_IsDragging;

    private bool m_IsFilling;

    /// <summary>
    /// Cells of the last computed fill path, start first. It is null when no fill is active or when
    /// the path met a cell with no node.
    /// </summary>
    private List<ANode> m_FillPath;

    /// <summary>
    /// Pool of temporary proxies drawn along the fill path. Entries are hidden, not removed,
    /// between fills and are destroyed only on cancel.
    /// </summary>
    private readonly List<BuildProxy> m_TempRoads = new List<BuildProxy>();

    public void StartHandler()
    {

    }

    public void ExitHandler()
    {

    }

    public void StartBuildWall()
    {
        // Repeated starts are ignored while a session is active, so the setup below runs once per
        // session.
        if (this.m_IsRunning)
        {
            return;
        }
        
        this.m_IsRunning = true;
        this.m_IsDragging = false;
        // Reset to a fixed value. OnUpdate only acts when the current cell differs from
        // m_LastMoveIsoPosition, so the call at the end processes the center cell unless it equals
        // this value.
        this.m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        this.m_ReleaseDragCenterPosition = new Vector2Int(9999, 9999);
        this.m_StartFillRoadIsoPosition = new Vector2Int(9999, 9999);

        Singleton<GameLogicManager>.Instance.SetBuildingMenuState();
        
        // The preview and m_WallLo are built only in the first session; later sessions reuse them.
        if (this.m_DraggingProxy == null)
        {
            foreach (var item in Map.BuildConfigLO.Dictionary)
            {
                if (item.Value.Type == BuildType.Wall)
                {
                    this.m_WallLo = item.Value;
                    break;
                }
            }
            
            this.m_DraggingProxy = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
            this.m_DraggingProxy.gameObject.name = "PreviewRoad";

            BuildVo buildVo = new BuildVo();
            buildVo.Id = -1;
            buildVo.BaseId = this.m_WallLo.id;
            buildVo.IsoPosition = Vector2Int.zero;
            buildVo.Direction = DirectionType.RightDown;
            
            this.m_DraggingProxy.UpdateInfo(buildVo,true);
        }
        this.m_DraggingProxy.IsSelectBuild = true;
        this.m_DraggingProxy.IsShowAffectArea = false;
        this.m_DraggingProxy.IsShowAttackArea = false;
        // The overlay is hidden because the buildable state is shown through
        // SelectRenderOverlyColor, which OnUpdate sets.
        this.m_DraggingProxy.OverlayColor = HideColor;
        this.m_DraggingProxy.gameObject.SetActive(true);
        
        Singleton<MapManager>.Instance.AddTempBuild(this.m_DraggingProxy.gameObject);
        Singleton<InputManager>.Instance.ChangeModel(InputType.WallPreview);
        Singleton<MapManager>.Instance.HideActors();
        // Pausing the update manager together with HideActors freezes the map during placement;
        // CancelBuildWall resumes it and shows the actors again.
        Singleton<UpdateManager>.Instance.Pause();
        
        var screenCenter = new Vector3(Screen.width * 0.5f,Screen.height * 0.5f, 0);
        var screenCenterIsoPositionFromMouse = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(screenCenter);
        ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(screenCenterIsoPositionFromMouse);

        // If the cell at the screen center has no node or is not buildable, the camera pans to a
        // valid build cell so the preview starts where it can be placed.
        if (node == null || !node.Buildable)
        {
            var validIsoPosition = Singleton<MapManager>.Instance.GetValidBuildIsoPosition(screenCenterIsoPositionFromMouse, true);
            Vector3 validWorldPosition = Singleton<MapManager>.Instance.GetWorldPosition(validIsoPosition);
            
            Singleton<CameraManager>.Instance.SetPositionTo(validWorldPosition.x,validWorldPosition.y);
        }

        // Starts in Camera mode and runs one update so the preview jumps to the center cell at
        // once instead of waiting for the next frame.
        this.m_DragMode = InputBuildDragMode.Camera;
        this.OnUpdate(0f);
    }

    /// <summary>
    /// Picks the target cell according to the drag mode. Only when that cell changed does it redraw
    /// the fill path, move the preview and retint it: green for Buildable nodes, red otherwise. A
    /// cell with no node hides the preview.
    /// </summary>
    public void OnUpdate(float deltaTime)
    {
        if (this.m_DraggingProxy == null)
        {
            return;
        }
        
        if (this.m_DraggingProxy != null)
        {
            ANode activeNode;
            switch (this.m_DragMode)
            {
                case InputBuildDragMode.Mouse:
                {
                    // In Mouse mode without an active drag, the preview stays where the click put
                    // it until the camera is panned. Once the center cell differs from
                    // m_ReleaseDragCenterPosition the mode falls back to Camera; otherwise nothing
                    // changes.
                    if (!this.m_IsDragging)
                    {
                        var isoFromMouse = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(
                            new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
                        
                        if (Vector2Int.Distance(isoFromMouse,this.m_ReleaseDragCenterPosition) > 0)
                        {
                            this.m_DragMode = InputBuildDragMode.Camera;
                            // Leaving the switch here keeps the old m_CurMoveIsoPosition, which
                            // OnUpdate last copied into m_LastMoveIsoPosition. This frame
                            // therefore returns at the distance check, and the center cell is
                            // picked up on the next frame in Camera mode.
                            break;
                        }

                        return;
                    }

                    this.m_CurMoveIsoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
                    break;
                }
                case InputBuildDragMode.Camera:
                    this.m_CurMoveIsoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f,Screen.height * 0.5f, 0));
                    break;
            }
            
            // A distance of zero means the same cell; skipping here means the path and preview are
            // redrawn only on cell changes.
            if (Vector2Int.Distance(this.m_CurMoveIsoPosition,this.m_LastMoveIsoPosition) <= 0)
            {
                return;
            }

            this.m_LastMoveIsoPosition = this.m_CurMoveIsoPosition;

            if (this.m_IsFilling)
            {
                // The path is redrawn from the fill start to the new cell before the preview moves
                // onto that cell.
                this.FillPreviewRoad(this.m_StartFillRoadIsoPosition, this.m_CurMoveIsoPosition);
            }
            
            activeNode = Model<MapModel, MapModelEventType>.Instance.GetNode(this.m_CurMoveIsoPosition);
            
            if (activeNode == null)
            {
                this.m_DraggingProxy.gameObject.SetActive(false);
                return;
            }

            this.m_DraggingProxy.gameObject.SetActive(true);
            this.m_DraggingProxy.IsoPosition = this.m_CurMoveIsoPosition;
            
            // Tells BuildModel listeners that the preview moved, so a displayed cost can be
            // refreshed.
            Model<BuildModel,BuildModelEventType>.Instance.DispatchEvent(BuildModelEventType.PreviewCostUpdate,null);
            
            if (activeNode.Type == AStarNodeState.Buildable)
            {
                this.m_DraggingProxy.SelectRenderOverlyColor = Color.green;
            }
            else
            {
                this.m_DraggingProxy.SelectRenderOverlyColor = Color.red;
            }
        }
    }

    /// <summary>
    /// Hides every pooled proxy, then lays one over each path cell except the last, which is where
    /// the preview sits. Cells whose node is not Buildable get a red overlay, and a failed path
    /// leaves everything hidden. Example: a five-cell path uses proxies 0 to 3, while a one-cell
    /// path (start equals end) uses proxy 0.
    /// </summary>
    private void FillPreviewRoad(Vector2Int startIsoPosition,Vector2Int endIsoPosition)
    {
        this.ClearTempRoads(false);
        
        this.m_FillPath = this.GetValidPath(startIsoPosition, endIsoPosition);
        
        if (this.m_FillPath != null && this.m_FillPath.Count > 0)
        {
            var maxIndex = this.m_FillPath.Count > 1 ? this.m_FillPath.Count - 1 :this.m_FillPath.Count;
            for (int i = 0; i < maxIndex; i++) 
            {
                var fillNode = this.m_FillPath[i];
                var tempRoadProxy = this.GetTempRoadProxy(i);
                tempRoadProxy.IsoPosition = fillNode.IsoPosition;
                tempRoadProxy.OverlayColor = fillNode.Buildable ? Color.white : Color.red;
            }
        }
    }

    /// <summary>
    /// Builds an L-shaped path by walking the longer axis one cell at a time, then the shorter one,
    /// so consecutive cells always share an edge. It returns null if any visited cell has no node.
    /// Example: from (0,0) to (3,1), |dx| 3 exceeds |dy| 1, giving (0,0), (1,0), (2,0), (3,0),
    /// (3,1). Ties take the second branch and move along y first.
    /// </summary>
    private List<ANode> GetValidPath(Vector2Int startIsoPosition,Vector2Int endIsoPosition)
    {
// 经典的整数线性插值，保证所有格子相连

        var distance = Vector2Int.Distance(startIsoPosition, endIsoPosition);

// 求关于起点->终点的向量
        var dx = endIsoPosition.x - startIsoPosition.x;
        var dy = endIsoPosition.y - startIsoPosition.y;
        var res = new List<ANode>();

        // Local helper that appends the node for a cell and reports whether that node exists, so
        // any step can abort the whole path.
        bool addNode(Vector2Int pos) {
            ANode node = Model<MapModel,MapModelEventType>.Instance.GetNode(pos);
            if ( node != null ) {
                res.Add(node);
                return true;
            }
            return false;
        }

        if (!addNode(startIsoPosition)) {
            return null;
        }

        // 偏移指针 
        var ampersand = Vector2Int.zero;

        if (Mathf.Abs(dx) > Mathf.Abs(dy)) {
        // 情形1：横向距离大于纵向距离  
            var x = dx != 0 ? ( dx / Mathf.Abs(dx) ) : 0; // 控制指针 x 的移动方向
            // In this branch dx is nonzero, so x is +1 or -1 and the loop ends after |dx| steps.
            while(dx != 0) {
                dx -= x;
                ampersand.x += x; 
                if (!addNode(startIsoPosition + ampersand)) {
                    return null;
                }
            }
            
            var y = dy != 0 ? ( dy / Mathf.Abs(dy) ) : 0;
            while(dy != 0 ) {
                dy -= y;
                ampersand.y += y;
                if (!addNode(startIsoPosition + ampersand)) {
                    return null;
                }
            }

        } else {
        // 情形2：纵向距离大于横向距离 

            var y = dy != 0 ? ( dy / Mathf.Abs(dy) ) : 0; // 控制指针 Y 移动方向
            // When start equals end both deltas are zero, so no loop runs and the path is just the
            // start cell.
            while(dy != 0) {
                dy -= y;
                ampersand.y += y;
                if (!addNode(startIsoPosition + ampersand)) {
                    return null;
                }
            }

            var x = dx != 0 ? ( dx / Mathf.Abs(dx) ) : 0;
            while(dx != 0) {
                dx -= x;
                ampersand.x += x;
                if (!addNode(startIsoPosition + ampersand)) {
                    return null;
                }
            }
            
        }
        return res;
    }

    /// <summary>
    /// Returns pooled proxy number index, first growing the pool until that index exists. Example:
    /// with 2 pooled proxies and index 4, needAdd is 3. The returned proxy's overlay is reset to
    /// white, undoing the hide done by ClearTempRoads.
    /// </summary>
    private BuildProxy GetTempRoadProxy(int index)
    {
        if (this.m_TempRoads.Count <= index)
        {
            var needAdd = index - this.m_TempRoads.Count + 1;
            for (int i = 0; i < needAdd; i++)
            {
                BuildVo buildVo = new BuildVo();
                buildVo.Id = -1;
                buildVo.BaseId = this.m_WallLo.id;
                buildVo.IsoPosition = Vector2Int.zero;
                buildVo.Direction = DirectionType.RightDown;
            
                BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
                proxy.gameObject.name = "TempRoad" + index;
                Singleton<MapManager>.Instance.AddTempBuild(proxy.DisplayObject);
                proxy.UpdateInfo(buildVo,false);
                proxy.IsShowAffectArea = false;
                proxy.IsShowAttackArea = false;
                
                this.m_TempRoads.Add(proxy);
            }
            
        }
        var roadProxy = this.m_TempRoads[index];
        roadProxy.OverlayColor = Color.white;
        return roadProxy;
    }

    /// <summary>
    /// With isDestroy false, the proxies are only made transparent and stay pooled. With true, each
    /// is recovered and destroyed and the pool is emptied, as CancelBuildWall does at session end.
    /// </summary>
    private void ClearTempRoads(bool isDestroy)
    {
        if (this.m_TempRoads.Count > 0)
        {
            for (int i = 0; i < this.m_TempRoads.Count; i++)
            {
                var roadProxy = this.m_TempRoads[i];
                if (isDestroy)
                {
                    roadProxy.Recover();
                    Object.Destroy(roadProxy);
                }
                else
                {
                    roadProxy.OverlayColor = HideColor;
                }
            }

            if (isDestroy)
            {
                this.m_TempRoads.Clear();
            }
        }
    }

    /// <summary>
    /// Charges for and lays road tiles: along the fill path when one exists, otherwise on the
    /// preview's single cell. If the wallet is short it shows a not-enough-gold pop and changes
    /// nothing. Example: a four-cell path with three Buildable-type nodes and BuildCost 5 costs 15.
    /// </summary>
    public void PutWall()
    {
        if (this.m_FillPath != null && this.m_FillPath.Count > 0)
        {
            int totalCost = 0;
            for (int i = 0; i < this.m_FillPath.Count; i++)
            {
                var fillNode = this.m_FillPath[i];
                if (fillNode.Type == AStarNodeState.Buildable)
                {
                    totalCost += this.m_WallLo.BuildCost;
                }
            }
            
            if (Model<WalletModel, WalletModelEvent>.Instance.Gold < totalCost)
            {
                var popText = LaMgr.GetLa("Common_Pop_NotEnoughGold");
                Singleton<PopMgr>.Instance.Show(popText);
                return;
            }

            // The cost pop is shown only for a nonzero cost, at the preview's world position.
            if (totalCost != 0)
            {
                var args = ActorProUtils.GetRewardPopArgs("BuildRoad", RewardType.Gold, totalCost, null, false);
                if (args != null)
                {
                    Vector3 excludeBuildWorldPosition = Singleton<MapManager>.Instance.GetWorldPosition(m_DraggingProxy.IsoPosition);
                    Singleton<RewardPopManager>.Instance.PlayPop(args, excludeBuildWorldPosition);
                }
            }
                
            Model<WalletModel, WalletModelEvent>.Instance.Gold -= totalCost;
            Model<UserModel, UserModelEventType>.Instance.AddBuildCostLog(-totalCost);

            // Only cells whose node reports Buildable become Walkable road tiles; other cells on
            // the path are skipped.
            for (int i = 0; i < this.m_FillPath.Count; i++)
            {
                var fillNode = this.m_FillPath[i];
                if (fillNode.Buildable)
                {
                    Singleton<MapManager>.Instance.FillMapTile(fillNode.IsoPosition, TileRuleType.Road, AStarNodeState.Walkable);
                }
            }

            // Clearing the path ends the fill so the next click starts a new one; the temporary
            // proxies are hidden but kept.
            this.m_FillPath = null;
            this.m_IsFilling = false;
            this.ClearTempRoads(false);
        }
        else if (this.m_DraggingProxy != null)
        {
            // Single-cell placement requires an existing, buildable node under the preview.
            var fillNode = Model<MapModel, MapModelEventType>.Instance.GetNode(this.m_DraggingProxy.IsoPosition);

            if (fillNode != null && fillNode.Buildable)
            {
                if (Model<WalletModel, WalletModelEvent>.Instance.Gold < this.m_WallLo.BuildCost)
                {
                    var popText = LaMgr.GetLa("Common_Pop_NotEnoughGold");
                    Singleton<PopMgr>.Instance.Show(popText);
                    return;
                }

                if (this.m_WallLo.BuildCost != 0)
                {
                    var args = ActorProUtils.GetRewardPopArgs("BuildRoad", RewardType.Gold, -this.m_WallLo.BuildCost, null, false);
                    if (args != null)
                    {
                        Vector3 excludeBuildWorldPosition = Singleton<MapManager>.Instance.GetWorldPosition(m_DraggingProxy.IsoPosition);
                        Singleton<RewardPopManager>.Instance.PlayPop(args, excludeBuildWorldPosition);
                    }
                }

                Model<WalletModel, WalletModelEvent>.Instance.Gold -= this.m_WallLo.BuildCost;
                Model<UserModel, UserModelEventType>.Instance.AddBuildCostLog(-this.m_WallLo.BuildCost);
                Singleton<MapManager>.Instance.FillMapTile(fillNode.IsoPosition,TileRuleType.Road,AStarNodeState.Walkable);
                this.m_FillPath = null;
                this.m_IsFilling = false;
                this.ClearTempRoads(false);
            }
        }
    }

    /// <summary>
    /// After a drag, this only records the center cell. Otherwise a click on the preview's cell
    /// toggles filling: the first click starts a path there and the second places it. A click
    /// elsewhere drops any fill, moves the preview to the clicked cell and switches to Mouse mode.
    /// </summary>
    public void OnMouseLeftUp()
    {
        if (!m_IsDragging)
        {
            Vector2Int moudeIsoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
            Vector2Int draggerIsoPosition = this.m_DraggingProxy.IsoPosition;
            
            if (draggerIsoPosition.Equals(moudeIsoPosition))
            {
                // 如果不在寻路，则开始寻路
                if (this.m_IsFilling)
                {
                    // PutWall may return early for lack of gold, but the fill is ended below
                    // either way, so the path must then be started again.
                    this.PutWall();
                    this.m_IsFilling = false;
                    this.m_FillPath = null;
                }
                else
                {
                    this.m_IsFilling = true;
                    this.m_StartFillRoadIsoPosition = moudeIsoPosition;
                    // Start and end are the same cell, so the path has one node and a single
                    // temporary proxy marks it.
                    this.FillPreviewRoad(this.m_StartFillRoadIsoPosition,moudeIsoPosition);
                }
            }
            else
            {
                if (this.m_IsFilling)
                {
                    this.m_FillPath = null;
                    this.m_IsFilling = false;
                    this.ClearTempRoads(false);
                }
                
                ANode activeNode = Model<MapModel, MapModelEventType>.Instance.GetNode(moudeIsoPosition);
                if (activeNode == null)
                {
                    this.m_DraggingProxy.gameObject.SetActive(false);
                    return;
                }

                this.m_DraggingProxy.gameObject.SetActive(true);
                this.m_DraggingProxy.IsoPosition = moudeIsoPosition;
                
                Model<BuildModel,BuildModelEventType>.Instance.DispatchEvent(BuildModelEventType.PreviewCostUpdate,null);
            
                if (activeNode.Type == AStarNodeState.Buildable)
                {
                    this.m_DraggingProxy.SelectRenderOverlyColor = Color.green;
                }
                else
                {
                    this.m_DraggingProxy.SelectRenderOverlyColor = Color.red;
                }

                // Remembers the center cell so that OnUpdate keeps the preview here until the
                // camera pans to another cell.
                this.m_ReleaseDragCenterPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(
                    new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            
                this.m_DragMode = InputBuildDragMode.Mouse;
            }
        }
        else
        {
            // Ending a drag records the center cell so that, still in Mouse mode, the preview
            // stays where it was dropped until the camera moves.
            this.m_ReleaseDragCenterPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(
                new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            this.m_IsDragging = false;
        }
    }

    /// <summary>
    /// Does the same release bookkeeping as the drag branch of OnMouseLeftUp, without any click
    /// handling.
    /// </summary>
    public void OnMouseLeftUpAnyWhere()
    {
        if (this.m_IsDragging)
        {
            this.m_ReleaseDragCenterPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(
                new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            this.m_IsDragging = false;
        }
    }

    /// <summary>
    /// A drag starts only when the press lands on the preview's own cell. Switching to Mouse mode
    /// makes OnUpdate follow the cursor.
    /// </summary>
    public void OnMouseLeftDown()
    {
        if (this.m_DraggingProxy != null)
        {
            var moudeIsoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
            
            if (this.m_DraggingProxy.IsoPosition.Equals(moudeIsoPosition))
            {
                this.m_DragMode = InputBuildDragMode.Mouse;
                this.m_IsDragging = true;
            }
        }
    }
    
    /// <summary>
    /// Reports whether the preview is currently being dragged.
    /// </summary>
    public bool OnMouseLeftKeepDown()
    {
        return this.m_IsDragging;
    }

    /// <summary>
    /// A right-button release ends the whole session.
    /// </summary>
    public void OnMouseRightUp()
    {
        this.CancelBuildWall();
    }

    public void OnMouseRightDown()
    {
        
    }
    
    public void OnMouseRightKeepDown()
    {

    }
    
    /// <summary>
    /// Tears down what StartBuildWall set up. It destroys the temporary proxy pool, resets the
    /// flags and input mode, hides the preview (kept for reuse), restores the menu, shows actors
    /// and resumes updates.
    /// </summary>
    public void CancelBuildWall()
    {
        this.ClearTempRoads(true);
        
        this.m_FillPath = null;
        this.m_IsRunning = false;
        this.m_IsDragging = false;
        this.m_IsFilling = false;
        Singleton<InputManager>.Instance.ChangeModel(InputType.Common);

        if (this.m_DraggingProxy != null)
        {
            this.m_DraggingProxy.gameObject.SetActive(false);
        }
        
        Singleton<GameLogicManager>.Instance.RecoverDefaultMenuState();
        
        Singleton<MapManager>.Instance.ShowActors();
        Singleton<UpdateManager>.Instance.Resume();
    }

    public void OnMouseRightUpAnyWhere()
    {
        
    }

    /// <summary>
    /// Reads the preview's config, so StartBuildWall must have created the preview first.
    /// </summary>
    public string Name => this.m_DraggingProxy.Lo.Name;

    /// <summary>
    /// For a fill path this is the same total that PutWall charges; without a path it is the
    /// BuildCost of the preview's config.
    /// </summary>
    public int Cost
    {
        get
        {
            if (this.m_FillPath != null && this.m_FillPath.Count > 0)
            {
                int totalCost = 0;
                for (int i = 0; i < this.m_FillPath.Count; i++)
                {
                    var fillNode = this.m_FillPath[i];
                    if (fillNode.Type == AStarNodeState.Buildable)
                    {
                        totalCost += this.m_WallLo.BuildCost;
                    }
                }
                return totalCost;
            }
            return this.m_DraggingProxy.Lo.BuildCost;
        }
    }
}
