/*
 * Lets the player pick up an existing building on the map and move it to another cell for a gold
 * fee. StartMoveHandler switches input to the BuildMove mode, pauses updates and hides actors. It
 * then shows a placeholder proxy (m_DefaultProxy), set up from the first Move-type config entry.
 * Clicking a movable building hides it and puts a copy in m_DraggingProxy. OnUpdate then moves
 * that copy to the screen-centre cell, or to the cell under a dragged mouse, and re-checks
 * validity each time the cell changes. Clicking the copy's cell again calls PutBuild, which
 * charges m_MoveLo.BuildCost, rebuilds the building at the new cell under a new id and rebinds its
 * workers. ResetToDefaultState returns to the placeholder, and CancelPreview restores normal
 * input.
 */
using System.Collections.Generic;
using DG.Tweening;
using Map;
using UnityEngine;

public class BuildMoveManager : Singleton<BuildMoveManager>,IInputHandler
{
    /// <summary>
    /// Guards StartMoveHandler against starting twice; only CancelPreview clears it.
    /// </summary>
    private bool m_IsRunning;
    /// <summary>
    /// Placeholder proxy with Id -1, created on the first StartMoveHandler and reused by every
    /// later session; it follows the cursor while no building is selected.
    /// </summary>
    private BuildProxy m_DefaultProxy;
    /// <summary>
    /// Proxy currently following the cursor: either m_DefaultProxy, or a copy made by CopyProxy of
    /// the building being moved; null after CancelPreview.
    /// </summary>
    private BuildProxy m_DraggingProxy;
    /// <summary>
    /// Id of the real building being moved; 0 or less means nothing is selected, which both
    /// PutBuild and ResetToDefaultState check.
    /// </summary>
    private long m_SelectProxyId;
    /// <summary>
    /// Cell the selected building started on; putting the copy back here is accepted and handled as
    /// a plain reset with no charge.
    /// </summary>
    private Vector2Int m_SelectProxyIsoPosition;
    private Vector2Int m_CurMoveIsoPosition;
    /// <summary>
    /// Last cell OnUpdate acted on, so repositioning and validity checks run only when the target
    /// cell changes.
    /// </summary>
    private Vector2Int m_LastMoveIsoPosition;
    /// <summary>
    /// Screen-centre cell recorded when a mouse drag ends; in Mouse mode OnUpdate stays idle until
    /// the centre leaves this cell.
    /// </summary>
    private Vector2Int m_ReleaseDragCenterPosition;
    /// <summary>
    /// The Move-type config; its BuildCost is the gold charged per move and also what Cost reports.
    /// </summary>
    private BuildConfigLO m_MoveLo;
    /// <summary>
    /// Outcome of the last validity check in OnUpdate; PutBuild refuses to place while it is false.
    /// </summary>
    private bool m_IsValid;
    /// <summary>
    /// Camera mode follows the screen-centre cell; Mouse mode follows the pointer while a drag is
    /// held.
    /// </summary>
    private InputBuildDragMode m_DragMode = InputBuildDragMode.Camera;
    private bool m_IsDragging;

    /// <summary>
    /// Fully transparent white, used to hide a proxy's overlay tint.
    /// </summary>
    private static readonly Color HideColor = new Color(1,1,1,0);
    public void StartHandler()
    {
    }

    public void ExitHandler()
    {
    }

    /// <summary>
    /// 开始移动处理
    /// </summary>
    public void StartMoveHandler()
    {
        if (m_IsRunning)
        {
            return;
        }
        m_IsRunning = true;
        m_IsDragging = false;

        // Reset so the next OnUpdate does not skip on the unchanged-cell check, unless the current
        // cell is exactly (9999, 9999).
        m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        m_ReleaseDragCenterPosition = new Vector2Int(9999, 9999);
        
        GameLogicManager.Instance.SetBuildingMenuState();
        // m_MoveLo is assigned only inside this block. If BuildConfigLO holds no Move-type entry,
        // it stays null when its id is read below.
        if (m_DefaultProxy == null)
        {
            // Takes the first Move-type entry in the dictionary's enumeration order.
            foreach (var kv in BuildConfigLO.Dictionary)
            {
                if (kv.Value.Type == BuildType.Move)
                {
                    m_MoveLo = kv.Value;
                    break;
                }
            }
            m_DefaultProxy = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
            m_DefaultProxy.gameObject.name = "PreviewRoad";
            var vo = new BuildVo();
            vo.Id = -1;
            vo.BaseId = m_MoveLo.id;
            vo.IsoPosition = Vector2Int.zero;
            vo.Direction = DirectionType.RightDown;
            m_DefaultProxy.UpdateInfo(vo);
        }

        // Begins on the placeholder with its tint hidden and area displays off, so nothing is
        // highlighted until a building is picked.
        m_DraggingProxy = m_DefaultProxy;
        m_DraggingProxy.IsSelectBuild = true;
        m_DraggingProxy.IsShowAffectArea = false;
        m_DraggingProxy.IsShowAttackArea = false;
        m_DraggingProxy.OverlayColor = HideColor;
        m_DraggingProxy.gameObject.SetActive(true);
        
        MapManager.Instance.AddTempBuild(m_DraggingProxy.gameObject);
        InputManager.Instance.ChangeModel(InputType.BuildMove);
        MapManager.Instance.HideActors();
        UpdateManager.Instance.Pause();
        m_DragMode = InputBuildDragMode.Camera;
        // Immediate pass that places the placeholder on the current screen-centre cell.
        OnUpdate(0);
    }

    /// <summary>
    /// Chooses the target cell from m_DragMode; when that cell differs from the last one, it moves
    /// the proxy, updates m_IsValid and, for a copied building, sets the overlay colour.
    /// </summary>
    public void OnUpdate(float deltaTime)
    {
        if (m_DraggingProxy != null)
        {
            switch (m_DragMode)
            {
                case InputBuildDragMode.Mouse:
                {
                    // After a drag is released, Mouse mode holds the proxy still. Example: the
                    // drag ends with the centre on (5,5), so updates return early while the centre
                    // stays on (5,5); once it is on (6,5), the mode becomes Camera and the proxy
                    // follows the centre again.
                    if (!m_IsDragging)
                    {
                        if (Vector2Int.Distance(MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(
                                UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0)), m_ReleaseDragCenterPosition) > 0)
                        {
                            m_DragMode = InputBuildDragMode.Camera;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        m_CurMoveIsoPosition =
                            MapManager.Instance.GetIsoPositionFromMousePosition(UnityEngine.Input.mousePosition);
                    }
                }
                    break;
                default:
                {
                    m_CurMoveIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(
                        new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0));
                }
                    break;
            }

            if (Vector2Int.Distance(m_CurMoveIsoPosition,m_LastMoveIsoPosition) <= 0)
            {
                return;
            }
            
            m_LastMoveIsoPosition = m_CurMoveIsoPosition;

            // Off-map cell: the proxy is hidden. m_LastMoveIsoPosition is already updated, so it
            // stays hidden until the cell changes.
            var node = Model<MapModel, MapModelEventType>.Instance.GetNode(m_CurMoveIsoPosition);
            if (node == null)
            {
                m_DraggingProxy.gameObject.SetActive(false);
                return;
            }

            // The move sound is skipped while the camera is in a transition.
            if (!CameraManager.Instance.IsTransition)
            {
                AudioManager.Instance.PlaySound("Build_Move");
            }
            m_DraggingProxy.gameObject.SetActive(true);
            m_DraggingProxy.IsoPosition = m_CurMoveIsoPosition;
            m_DraggingProxy.UpdateOccupationRect();
            m_DraggingProxy.UpdateValidState();

            // A cell is accepted if its node is Buildable or it is the selected building's own
            // starting cell. Road-connected buildings also need a Road tile at one of the
            // MapType.FourDirection offsets; with none, even a Buildable cell is rejected.
            var move = node.Type == AStarNodeState.Buildable || Vector2Int.Distance(m_DraggingProxy.IsoPosition,m_SelectProxyIsoPosition) <= 0;
            if (move)
            {
                if (m_DraggingProxy.Lo.IsConnectRoad)
                {
                    bool hasNextRoad = false;
                    for (var i = 0; i < MapType.FourDirection.Length; i++)
                    {
                        var c = MapType.FourDirection[i];
                        var tile = Model<MapModel, MapModelEventType>.Instance.GetTile(m_CurMoveIsoPosition + c);
                        if (tile != null && tile.RuleType == TileRuleType.Road)
                        {
                            hasNextRoad = true;
                            break;
                        }
                    }
                    move = hasNextRoad;
                }
                
            }
            m_IsValid = move;
            // Only a copied building is tinted: red or green when it is off its starting cell, and
            // green overlay with white select colour when back on it.
            if (m_DraggingProxy != null && m_DraggingProxy != m_DefaultProxy)
            {
                m_DraggingProxy.gameObject.SetActive(true);
                m_DraggingProxy.IsoPosition = m_CurMoveIsoPosition;
                m_DraggingProxy.UpdateOccupationRect();
                m_DraggingProxy.UpdateValidState();
                
                if (Vector2Int.Distance(m_DraggingProxy.IsoPosition,m_SelectProxyIsoPosition) > 0)
                {
                    var color = m_IsValid ? Color.green : Color.red;
                    m_DraggingProxy.OverlayColor = color;
                    m_DraggingProxy.SelectRenderOverlyColor = color;
                }
                else
                {
                    m_DraggingProxy.OverlayColor = Color.green;
                    m_DraggingProxy.SelectRenderOverlyColor = Color.white;
                }

            }    
        }
    }

    /// <summary>
    /// Toggles between RightDown and LeftDown, and any other direction becomes RightDown; validity
    /// is not rechecked.
    /// </summary>
    public void DoRotate()
    {
        if (m_DraggingProxy != null)
        {
            m_DraggingProxy.Direction = m_DraggingProxy.Direction == DirectionType.RightDown ? DirectionType.LeftDown : DirectionType.RightDown;
        }
    }

    /// <summary>
    /// Checks run in this order: invalid cell shows a message; starting cell resets with no charge;
    /// no selection or a vanished building returns silently; too little gold shows a message. Only
    /// then is gold spent and the building rebuilt.
    /// </summary>
    public void PutBuild()
    {
        if (m_DraggingProxy != null)
        {
            if (!m_IsValid)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("BuildModel_Pop_CantPut"));
                return;
            }

            if (Vector2Int.Distance(m_DraggingProxy.IsoPosition,m_SelectProxyIsoPosition) <= 0)
            {
                ResetToDefaultState();
                return;
            }

            // Selection is 0 while the placeholder is being dragged, so a valid placeholder cell
            // places nothing.
            if (m_SelectProxyId <= 0)
            {
                return;
            }

            var overlapBuild =Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_SelectProxyId);
            if (overlapBuild == null)
            {
                return;
            }

            if (Model<WalletModel, WalletModelEvent>.Instance.Gold < m_MoveLo.BuildCost)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }


            // The floating cost popup is shown only for a non-zero cost; the deduction below runs
            // either way.
            if (m_MoveLo.BuildCost != 0)
            {
                var args = ActorProUtils.GetRewardPopArgs("BuildMove",RewardType.Gold, -m_MoveLo.BuildCost, null, false);
                if (args != null)
                    RewardPopManager.Instance.PlayPop(args
                        ,
                        MapManager.Instance.GetWorldPosition(m_DraggingProxy.IsoPosition));   
            }

            Model<WalletModel, WalletModelEvent>.Instance.Gold -= m_MoveLo.BuildCost;
            Model<UserModel, UserModelEventType>.Instance.AddOtherCostLog(-m_MoveLo.BuildCost);

            // Cloned before RemoveBuild so the building's data, including BindWorkers, is still
            // available for the recreated building.
            var tempVo = overlapBuild.Vo.Clone<BuildVo>();
            Model<BuildModel, BuildModelEventType>.Instance.RemoveBuild(overlapBuild.Id);
            tempVo.IsoPosition = m_DraggingProxy.IsoPosition;
            tempVo.Direction = m_DraggingProxy.Direction;
            // The moved building receives a fresh id from SystemModel under MapModel's model name
            // instead of keeping its old one.
            tempVo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
            Model<BuildModel, BuildModelEventType>.Instance.CreateBuild(tempVo);
            var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(tempVo.Id);
            // Each bound worker is re-pointed at the new id: for a Home building by setting
            // worker.Home, for any other type by AddAssignWork.
            for (var i = 0; i < tempVo.BindWorkers.Count; i++)
            {
                var worker = MapManager.Instance.GetUnit<ResidentActor>(tempVo.BindWorkers[i]);
                switch (build.Lo.Type)
                {
                    case BuildType.Home:
                    {
                        worker.Home = tempVo.Id;
                    }
                        break;
                    default:
                    {
                        worker.AddAssignWork(build);
                    }
                        break;
                }
                    
            }
            AudioManager.Instance.PlaySound("Build_Put");
            ResetToDefaultState();
            // Dispatched after the reset so listeners see the placeholder state again.
            Model<BuildModel, BuildModelEventType>.Instance.DispatchEvent(BuildModelEventType.PreviewCostUpdate);
        }
    }

    public void OnMouseRightUpAnyWhere()
    {
    }

    /// <summary>
    /// A click without a drag on the copy's own cell places it. Any other click resets, then tries
    /// to select the building under the pointer; an empty cell just moves the placeholder there.
    /// The end of a drag only records the centre cell.
    /// </summary>
    public void OnMouseLeftUp()
    {
        if (!m_IsDragging)
        {
            //释放的时候
            var releaseIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(UnityEngine.Input.mousePosition);
            if (m_DraggingProxy != m_DefaultProxy && m_DraggingProxy.IsoPosition.Equals(releaseIsoPosition))
            {
                PutBuild();
            }
            else
            {
                ResetToDefaultState();

                var tileBuild = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(releaseIsoPosition);
                if (tileBuild != null)
                {
                    // Movable means IsMove is set, the building is not being dismantled, and its
                    // type is neither Cave nor Decorate.
                    if (tileBuild.Lo.IsMove && !tileBuild.IsDismantling && tileBuild.Lo.Type != BuildType.Cave && tileBuild.Lo.Type != BuildType.Decorate)
                    {
                        tileBuild.Visible = false;
                        m_SelectProxyId = tileBuild.Id;
                        m_SelectProxyIsoPosition = tileBuild.IsoPosition;
                        // After ResetToDefaultState, m_DraggingProxy is the placeholder, so these
                        // two lines hide the placeholder before the copy replaces it.
                        m_DraggingProxy.IsSelectBuild = false;
                        m_DraggingProxy.OverlayColor = HideColor;
                        m_DraggingProxy = CopyProxy(tileBuild);
                        MapManager.Instance.AddTempBuild(m_DraggingProxy.gameObject);
                        m_DraggingProxy.IsSelectBuild = true;
                        m_DraggingProxy.IsShowAffectArea = true;
                        m_DraggingProxy.IsShowAttackArea = true;
                        m_DraggingProxy.UpdateOccupationRect();
                        m_DraggingProxy.OverlayColor = Color.green;
                        AudioManager.Instance.PlaySound("Build_Put");
                    }
                    else
                    {
                        PopMgr.Instance.Show(LaMgr.GetLa("BuildModel_Pop_CantMove"));
                    }
                }
                else
                {
                    m_DefaultProxy.OverlayColor = HideColor;
                    // m_LastMoveIsoPosition is left unchanged, so in Camera mode the placeholder
                    // stays on this cell until the screen-centre cell changes.
                    m_DraggingProxy.IsoPosition = releaseIsoPosition;
                }
            }
        }
        else
        {
            m_IsDragging = false;
            m_ReleaseDragCenterPosition = MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(
                UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0));

        }
    }

    /// <summary>
    /// Builds a separate display proxy with Id -2 that shares the source's config id, position,
    /// direction and ProVo.
    /// </summary>
    protected BuildProxy CopyProxy(BuildProxy proxy)
    {
        var vo = new BuildVo();
        vo.Id = -2;
        vo.BaseId = proxy.Vo.BaseId;
        vo.IsoPosition = proxy.IsoPosition;
        vo.Direction = proxy.Direction;
        vo.ProVo = proxy.ProVo;
        var tempBuild = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
        tempBuild.UpdateInfo(vo);
        return tempBuild;
    }

    /// <summary>
    /// Ends a drag released outside the proxy, recording the centre cell like OnMouseLeftUp;
    /// m_DragMode stays Mouse.
    /// </summary>
    public void OnMouseLeftUpAnyWhere()
    {
        if (m_IsDragging)
        {
            m_IsDragging = false;
            m_ReleaseDragCenterPosition = MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(
                UnityEngine.Screen.width * 0.5f,
                UnityEngine.Screen.height * 0.5f,
                0));
        }
    }

    /// <summary>
    /// A press counts as starting a drag only when it lands on the proxy's current cell.
    /// </summary>
    public void OnMouseLeftDown()
    {
        //移动按下的时候
        var mouseIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(UnityEngine.Input.mousePosition);
        if (m_DraggingProxy.IsoPosition.Equals(mouseIsoPosition))
        {
            m_DragMode = InputBuildDragMode.Mouse;
            m_IsDragging = true;
        }
    }

    public bool OnMouseLeftKeepDown()
    {
        return m_IsDragging;
    }

    public void OnMouseRightUp()
    {
        CancelPreview();
    }

    public void OnMouseRightDown()
    {
    }

    public void OnMouseRightKeepDown()
    {
    }

    /// <summary>
    /// Refreshes the real selected building's valid state and clears the selection. It discards any
    /// copy after moving the placeholder onto the copy's cell, so the cursor does not jump, then
    /// makes the placeholder the active proxy with its area displays on.
    /// </summary>
    private void ResetToDefaultState()
    {
        if (m_SelectProxyId > 0)
        {
            var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_SelectProxyId);
            if (build != null)
            {
                build.UpdateValidState();
            }
            m_SelectProxyId = 0;
        }

        if (m_DraggingProxy != null && m_DraggingProxy != m_DefaultProxy)
        {
            m_DefaultProxy.IsoPosition = m_DraggingProxy.IsoPosition;
            m_DraggingProxy.IsSelectBuild = false;
            m_DraggingProxy.IsShowAffectArea = false;
            m_DraggingProxy.IsShowAttackArea = false;
            m_DraggingProxy.Recover();
            Object.Destroy(m_DraggingProxy);
            m_DraggingProxy = null;
        }

        if (m_DefaultProxy != null)
        {
            m_DefaultProxy.gameObject.SetActive(true);
            m_DefaultProxy.IsSelectBuild = true;
            m_DefaultProxy.IsShowAffectArea = true;
            m_DefaultProxy.IsShowAttackArea = true;
            m_DraggingProxy = m_DefaultProxy;
        }
    }
    
    /// <summary>
    /// Resets first, then hides the placeholder and sets m_DraggingProxy to null, so OnUpdate does
    /// nothing until the next StartMoveHandler. It then restores Common input, actors, updates and
    /// the menu state.
    /// </summary>
    public void CancelPreview()
    {
        ResetToDefaultState();
        if (m_DefaultProxy != null)
        {
            m_DefaultProxy.gameObject.SetActive(false);
            m_DefaultProxy.IsSelectBuild = false;
            m_DefaultProxy.IsShowAffectArea = false;
            m_DefaultProxy.IsShowAttackArea = false;
            m_DraggingProxy = m_DefaultProxy;
        }
        m_DraggingProxy = null;
        m_IsRunning = false;
        m_IsDragging = false;
        InputManager.Instance.ChangeModel(InputType.Common);
        MapManager.Instance.ShowActors();
        UpdateManager.Instance.Resume();
        m_IsRunning = false;
        m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        GameLogicManager.Instance.RecoverDefaultMenuState();
    }

    /// <summary>
    /// Reads m_DraggingProxy, which is null after CancelPreview.
    /// </summary>
    public string Name => m_DraggingProxy.Lo.Name;

    /// <summary>
    /// Reports the placeholder's config cost, which is the Move entry's cost, and 0 before the
    /// first StartMoveHandler.
    /// </summary>
    public int Cost => m_DefaultProxy != null ? m_DefaultProxy.Lo.BuildCost : 0;
}
