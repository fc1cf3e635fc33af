/*
 * Places a new building chosen by config id. PreviewBuild switches input to BuildPreview, pauses
 * updates and hides actors. It fills one reusable proxy with the config and that building type's
 * stats at its current defence level, then centres the camera on a valid cell near the screen
 * centre. OnUpdate and OnMouseLeftUp move the proxy and colour it green or red from the same rule:
 * a Buildable node, plus an adjacent road for road-connected types. Clicking the proxy's cell
 * calls PutBuild, which charges gold and creates the building, and then CancelPreview ends the
 * session.
 */
using Map;
using UnityEngine;

public class BuildPreviewManager: Singleton<BuildPreviewManager>,IInputHandler
{
    /// <summary>
    /// Guards PreviewBuild against starting twice; cleared by CancelPreview.
    /// </summary>
    private bool m_IsRunning;
    /// <summary>
    /// One proxy created on the first PreviewBuild, kept after CancelPreview and refilled on each
    /// later preview.
    /// </summary>
    private BuildProxy m_DraggingProxy;
    private Vector2Int m_CurMoveIsoPosition;
    private Vector2Int m_LastMoveIsoPosition;
    /// <summary>
    /// Centre cell recorded when a drag ends; in Mouse mode OnUpdate waits until the centre leaves
    /// it.
    /// </summary>
    private Vector2Int m_ReleaseDragCenterPosition;
    /// <summary>
    /// Config for the id passed to PreviewBuild.
    /// </summary>
    private BuildConfigLO m_BuildLo;
    /// <summary>
    /// Outcome of the last validity check, set by OnUpdate or OnMouseLeftUp and read by PutBuild.
    /// </summary>
    private bool m_IsValid;
    private InputBuildDragMode m_DragMode = InputBuildDragMode.Camera;
    private bool m_IsDragging;

    public void StartHandler()
    {
    }

    public void ExitHandler()
    {
    }


    public void PreviewBuild(int id)
    {
        // A second call while a preview runs is ignored, including its id.
        if (m_IsRunning)
        {
            return;
        }
        m_IsRunning = true;
        m_IsDragging = false;
        // Reset so the first OnUpdate is not skipped, unless the current cell is exactly (9999,
        // 9999).
        m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        m_CurMoveIsoPosition = new Vector2Int(9999, 9999);
        m_ReleaseDragCenterPosition = new Vector2Int(9999, 9999);
        
        
        GameLogicManager.Instance.SetBuildingMenuState();
        
        m_BuildLo = BuildConfigLO.Get(id);
        if (m_DraggingProxy == null)
        {
            m_DraggingProxy = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
        }

        m_DraggingProxy.gameObject.SetActive(true);
        m_DraggingProxy.gameObject.name = "PreviewBuild";
        BuildVo vo = new BuildVo();
        BuildConfigLO lo = BuildConfigLO.Get(id);
        // Stats come from BattleModel for this building type at the level DefenseModel currently
        // holds for that type.
        vo.ProVo = Model<BattleModel, BaseModelEvent>.Instance.GetBuildProVo(lo.Type,Model<DefenseModel, DefenseModelEventType>.Instance.GetLevel(lo.Type));
        vo.Id = -1;
        vo.BaseId = id;
        vo.IsoPosition = Vector2Int.zero;
        vo.Direction = DirectionType.RightDown;
        m_DraggingProxy.UpdateInfo(vo);
        m_DraggingProxy.IsSelectBuild = true;
        m_DraggingProxy.IsShowAffectArea = true;
        m_DraggingProxy.IsShowAttackArea = true;
        
        MapManager.Instance.AddTempBuild(m_DraggingProxy.gameObject);
        MapManager.Instance.HideActors();
        UpdateManager.Instance.Pause();
        
        InputManager.Instance.ChangeModel(InputType.BuildPreview);
        
        //设置位置到屏幕中心
        var pos = new Vector3(UnityEngine.Screen.width*0.5f,UnityEngine.Screen.height*0.5f,0f);
        var centerIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(pos);
        // The camera is moved to a cell returned by GetValidBuildIsoPosition, which is given the
        // road-connection flag; the OnUpdate below then places the proxy on the screen-centre
        // cell.
        var validIsoPosition = MapManager.Instance.GetValidBuildIsoPosition(centerIsoPosition,m_DraggingProxy.Lo.IsConnectRoad);
        var centerWorldPosition = MapManager.Instance.GetWorldPosition(validIsoPosition);
        CameraManager.Instance.SetPositionTo(centerWorldPosition.x,centerWorldPosition.y);
        m_DragMode = InputBuildDragMode.Camera;
        OnUpdate(0);
    }
    
    /// <summary>
    /// Same cell tracking as the move manager, but the proxy is always recoloured, and a cell is
    /// valid only on its own merits.
    /// </summary>
    public void OnUpdate(float deltaTime)
    {
        if (m_DraggingProxy != null)
        {
            switch (m_DragMode)
            {
                case InputBuildDragMode.Mouse:
                {
                    // A released drag holds the proxy still. Example: the drag ends with the
                    // centre on (2,3); updates return early until the centre is on another cell,
                    // and then the mode becomes Camera.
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
            var node = Model<MapModel, MapModelEventType>.Instance.GetNode(m_CurMoveIsoPosition);
            // Off-map cell hides the proxy until the cell changes again.
            if (node == null)
            {
                m_DraggingProxy.gameObject.SetActive(false);
                return;
            }
            
            m_DraggingProxy.gameObject.SetActive(true);
            if (!CameraManager.Instance.IsTransition)
            {
                AudioManager.Instance.PlaySound("Build_Move");
            }
            m_DraggingProxy.IsoPosition = m_CurMoveIsoPosition;
            m_DraggingProxy.UpdateOccupationRect();
            m_DraggingProxy.UpdateValidState();

            // A Buildable node is required. A road-connected type also needs a Road tile at one of
            // the MapType.FourDirection offsets.
            var move = node.Type == AStarNodeState.Buildable;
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
            var color = m_IsValid ? Color.green : Color.red;
            m_DraggingProxy.OverlayColor = color;
            m_DraggingProxy.SelectRenderOverlyColor = color;
        }
    }

    /// <summary>
    /// Flips between RightDown and LeftDown, and any other direction becomes RightDown; validity
    /// and colour are not recomputed.
    /// </summary>
    public void DoRotate()
    {
        if (m_DraggingProxy != null)
        {
            m_DraggingProxy.Direction = m_DraggingProxy.Direction == DirectionType.RightDown ? DirectionType.LeftDown : DirectionType.RightDown;
        }
    }

    /// <summary>
    /// 放置建筑
    /// </summary>
    public void PutBuild()
    {
        // Gold is checked before anything is deducted, and the cost is logged as a build cost.
        // After creating the building, CancelPreview ends the session, so each PreviewBuild places
        // at most one building.
        if (m_DraggingProxy != null)
        {
            if (!m_IsValid)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("BuildModel_Pop_CantBuild"));
                return;
            }

            if (Model<WalletModel, WalletModelEvent>.Instance.Gold < m_DraggingProxy.Lo.BuildCost)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }


            // The popup appears only for a non-zero cost; the deduction runs either way.
            if (m_DraggingProxy.Lo.BuildCost != 0)
            {
                var args = ActorProUtils.GetRewardPopArgs("PutBuild",RewardType.Gold, -m_DraggingProxy.Lo.BuildCost, null, false);
                if (args != null)
                RewardPopManager.Instance.PlayPop(args
                    ,
                    MapManager.Instance.GetWorldPosition(m_DraggingProxy.IsoPosition));   
            }
            Model<WalletModel, WalletModelEvent>.Instance.Gold -= m_DraggingProxy.Lo.BuildCost;
            Model<UserModel, UserModelEventType>.Instance.AddBuildCostLog(-m_DraggingProxy.Lo.BuildCost);
            var tempVo = m_DraggingProxy.Vo.Clone<BuildVo>();
            var cfg = BuildConfigLO.Get(tempVo.BaseId);
            // A config with products starts its job on the first product; otherwise the cloned
            // JobTask is kept.
            if (cfg.Produces != null && cfg.Produces.Count > 0)
            {
                tempVo.JobTask = cfg.Produces[0];
            }
            tempVo.IsoPosition = m_DraggingProxy.IsoPosition;
            // The new building gets a fresh id, level 1, the proxy's cell and direction, and stats
            // fetched again at the current defence level.
            tempVo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
            tempVo.Level = 1;
            tempVo.Direction = m_DraggingProxy.Direction;
            tempVo.ProVo = Model<BattleModel, BaseModelEvent>.Instance.GetBuildProVo(cfg.Type,Model<DefenseModel, DefenseModelEventType>.Instance.GetLevel(cfg.Type));

            Model<BuildModel, BuildModelEventType>.Instance.CreateBuild(tempVo);
            AudioManager.Instance.PlaySound("Build_Put");
            CancelPreview();
        }
    }

    /// <summary>
    /// A click without a drag on the proxy's cell places it. Otherwise the proxy jumps to the
    /// clicked cell and validity is recomputed inline with the rule used in OnUpdate.
    /// m_LastMoveIsoPosition is left alone, so in Camera mode the proxy stays there until the
    /// screen-centre cell changes.
    /// </summary>
    public void OnMouseLeftUp()
    {
        if (!m_IsDragging)
        {
            //释放的时候
            var releaseIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(UnityEngine.Input.mousePosition);
            var node = Model<MapModel, MapModelEventType>.Instance.GetNode(releaseIsoPosition);
            if (m_DraggingProxy.IsoPosition.Equals(releaseIsoPosition))
            {
                PutBuild();
            }
            else
            {
                m_DraggingProxy.IsoPosition = releaseIsoPosition;
                m_DraggingProxy.UpdateOccupationRect();
                m_DraggingProxy.UpdateValidState();
                
                // A null node, meaning an off-map click, is simply invalid here; the proxy is not
                // hidden.
                var valid = node != null && node.Type == AStarNodeState.Buildable;
                if (valid)
                {
                    if (m_DraggingProxy.Lo.IsConnectRoad)
                    {
                        var hasNextRoad = false;
                        for (var i = 0; i < MapType.FourDirection.Length; i++)
                        {
                            var c = MapType.FourDirection[i];
                            var tile = Model<MapModel, MapModelEventType>.Instance.GetTile(releaseIsoPosition + c);
                            if (tile != null && tile.RuleType == TileRuleType.Road)
                            {
                                hasNextRoad = true;
                                break;
                            }
                        }
                        valid = hasNextRoad;
                    }
                }
                
                m_IsValid = valid;
                var color = m_IsValid ? Color.green : Color.red;
                m_DraggingProxy.OverlayColor = color;
                m_DraggingProxy.SelectRenderOverlyColor = color;
            }
        }
        else
        {
            // End of a drag: records the centre cell so OnUpdate in Mouse mode holds the proxy
            // until the camera moves.
            m_IsDragging = false;
            m_ReleaseDragCenterPosition = MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(
                UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0));

        }
    }

    public void OnMouseRightUpAnyWhere()
    {
    }

    /// <summary>
    /// Handles a drag released outside the proxy: records the centre cell and sets Mouse mode so
    /// the proxy stays where it was dropped.
    /// </summary>
    public void OnMouseLeftUpAnyWhere()
    {
        if (m_IsDragging)
        {
            m_ReleaseDragCenterPosition = MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(
                UnityEngine.Screen.width * 0.5f,
                UnityEngine.Screen.height * 0.5f,
                0));
            m_DragMode = InputBuildDragMode.Mouse;
            m_IsDragging = false;
        }
    }

    public void OnMouseLeftDown()
    {
        //移动按下的时候
        if (m_DraggingProxy != null)
        {
            var mouseIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(UnityEngine.Input.mousePosition);
            // Only a press on the proxy's current cell starts a drag.
            if (m_DraggingProxy.IsoPosition.Equals(mouseIsoPosition))
            {
                m_DragMode = InputBuildDragMode.Mouse;
                m_IsDragging = true;
            }
        }
    }

    /// <summary>
    /// Reports whether a drag is in progress.
    /// </summary>
    public bool OnMouseLeftKeepDown()
    {
        return m_IsDragging;
    }

    /// <summary>
    /// Right click abandons the preview without placing anything.
    /// </summary>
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
    /// Restores Common input, actors and updates, and hides the proxy. m_DraggingProxy is kept, so
    /// Name and Cost still read the last previewed building.
    /// </summary>
    public void CancelPreview()
    {
        //放弃预览，退出来
        m_IsRunning = false;
        m_IsDragging = false;
        InputManager.Instance.ChangeModel(InputType.Common);
        MapManager.Instance.ShowActors();
        UpdateManager.Instance.Resume();
        if (m_DraggingProxy != null)
        {
            m_DraggingProxy.gameObject.SetActive(false);
            m_DraggingProxy.IsShowAffectArea = false;
            m_DraggingProxy.IsShowAttackArea = false;
            m_DraggingProxy.IsSelectBuild = false;
        }
        m_IsRunning = false;
        // Reset so the next session's first update is not skipped on the unchanged-cell check.
        m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        GameLogicManager.Instance.RecoverDefaultMenuState();
    }

    public string Name => m_DraggingProxy.Lo.Name;

    /// <summary>
    /// Cost of the building currently held by the proxy, or 0 before any preview.
    /// </summary>
    public int Cost => m_DraggingProxy != null ? m_DraggingProxy.Lo.BuildCost : 0;

}
