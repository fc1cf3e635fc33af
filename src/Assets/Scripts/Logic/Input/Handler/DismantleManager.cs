/*
 * Runs the dismantle tool. A preview proxy follows either the screen centre or a mouse drag across
 * the iso grid, and the dismantlable build under it is tinted red. When the player clicks the
 * proxy's cell again, the tool charges gold and either dismantles that build or turns a road tile
 * back into buildable grass. StartDismantle must run first, because the mouse callbacks read
 * m_DraggingProxy without checking it, and InputManager routes OnUpdate and mouse events here
 * while DismantlePreview is the active mode. m_LastSelectBuild is the one build that OnUpdate,
 * OnMouseLeftUp, Dismantle and CancelDismantle all share as the current target.
 */
using Map;
using UnityEngine;

public class DismantleManager : Singleton<DismantleManager>, IInputHandler
{
    private static readonly Color SelectColor = Color.red;
    /// <summary>
    /// Created on the first StartDismantle and reused afterwards; CancelDismantle only deactivates
    /// it.
    /// </summary>
    private BuildProxy m_DraggingProxy;
    private bool m_IsDragging;
    private bool m_IsRunning;
    /// <summary>
    /// The cell the proxy was last moved to; OnUpdate compares against it so it does no work on
    /// frames where the cell is unchanged.
    /// </summary>
    private Vector2Int m_LastMoveIsoPosition;
    /// <summary>
    /// The build found under the proxy and the target of Dismantle; null when that cell has no
    /// build.
    /// </summary>
    private BuildProxy m_LastSelectBuild;

    private BuildConfigLO m_DismantleLo;

    /// <summary>
    /// In Mouse mode the proxy follows the cursor while dragging and otherwise stays put; in Camera
    /// mode it follows the cell at the screen centre.
    /// </summary>
    private InputBuildDragMode m_DragMode;

    /// <summary>
    /// The screen-centre cell recorded when a drag ends; while the centre cell still equals it,
    /// Mouse mode keeps the proxy where it was dropped.
    /// </summary>
    private Vector2Int m_ReleaseDragCenterPosition;
    private Vector2Int m_CurMoveIsoPosition;

    public void StartHandler()
    {
    }

    public void ExitHandler()
    {
    }

    public void StartDismantle()
    {
        if (m_IsRunning)
        {
            return;
        }

        m_IsRunning = true;
        // With (9999, 9999) as the last position, the first OnUpdate sees a changed cell unless
        // the current cell is exactly that value.
        m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        m_CurMoveIsoPosition = new Vector2Int(9999, 9999);
        m_ReleaseDragCenterPosition = new Vector2Int(9999, 9999);

        GameLogicManager.Instance.SetBuildingMenuState();

        if (m_DraggingProxy == null)
        {
            // Takes the first config entry whose type is Dismantle; at least one must exist, or
            // m_DismantleLo stays null and reading its id below throws.
            foreach (var pair in BuildConfigLO.Dictionary)
            {
                if (pair.Value.Type == BuildType.Dismantle)
                {
                    m_DismantleLo = pair.Value;
                    break;
                }
            }

            m_DraggingProxy = BuildModel.Instance.GetNewBuildProxy();
            m_DraggingProxy.gameObject.name = "PreviewDismantle";
            // Id -1 is paired with the dismantle config id; the zero position and the direction
            // are overwritten once OnUpdate places the proxy.
            var v = new BuildVo
            {
                Id = -1,
                BaseId = m_DismantleLo.id,
                IsoPosition = Vector2Int.zero,
                Direction = DirectionType.RightDown
            };
            m_DraggingProxy.UpdateInfo(v);
            m_DraggingProxy.IsShowAffectArea = false;
            m_DraggingProxy.IsShowAttackArea = false;
            MapManager.Instance.AddTempBuild(m_DraggingProxy.gameObject);
        }

        m_DraggingProxy.IsSelectBuild = true;
        m_DraggingProxy.gameObject.SetActive(true);

        InputManager.Instance.ChangeModel(InputType.DismantlePreview);
        // If m_DragMode is still Mouse, this call only switches it to Camera, because the centre
        // cell differs from the reset release cell; the proxy is then placed on the next update.
        OnUpdate(0);
        // CancelDismantle reverses these two calls with ShowActors and Resume.
        MapManager.Instance.HideActors();
        UpdateManager.Instance.Pause();
    }

    public void OnUpdate(float deltaTime)
    {
        if (m_DraggingProxy != null)
        {
            switch (m_DragMode)
            {
                case InputBuildDragMode.Mouse:
                {
                    if (!m_IsDragging)
                    {
                        // Example: with the centre cell at (3,4) and the release cell at (3,4),
                        // the method returns and leaves the proxy alone; with the centre at (3,5),
                        // it switches to Camera mode.
                        if (Vector2Int.Distance
                            (MapManager.Instance.GetIsoPositionFromMousePosition
                                    (new Vector3(Screen.width * 0.5f, Screen.height * 0.5f)),
                                m_ReleaseDragCenterPosition) > 0)
                        {
                            // m_CurMoveIsoPosition is not refreshed on this frame, so the proxy
                            // jumps to the centre cell on the following update.
                            m_DragMode = InputBuildDragMode.Camera;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        m_CurMoveIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
                    }
                    break;
                }
                case InputBuildDragMode.Camera:
                    m_CurMoveIsoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));
                    break;
            }

            // Vector2Int.Distance is never negative, so this returns exactly when the cell has not
            // changed, which skips the sound and the redraw.
            if (Vector2Int.Distance(m_CurMoveIsoPosition, m_LastMoveIsoPosition) <= 0)
            {
                return;
            }

            m_LastMoveIsoPosition = m_CurMoveIsoPosition;
            //超出格子,隐藏
            if (MapModel.Instance.GetNode(m_CurMoveIsoPosition) == null)
            {
                m_DraggingProxy.gameObject.SetActive(false);
                return;
            }

            // The move sound is suppressed while the camera is in transition, although the proxy
            // still moves.
            if (!CameraManager.Instance.IsTransition)
            {
                AudioManager.Instance.PlaySound("Build_Move");
            }
            m_DraggingProxy.gameObject.SetActive(true);
            m_DraggingProxy.IsoPosition = m_CurMoveIsoPosition;
            m_DraggingProxy.UpdateOccupationRect();
            m_DraggingProxy.UpdateValidState();

            if (m_LastSelectBuild != null)
            {
                if (m_LastSelectBuild.Lo.IsDismantle && !m_LastSelectBuild.IsDismantling)
                {
                    m_LastSelectBuild.UpdateValidState();
                    m_LastSelectBuild = null;
                }
            }

            m_LastSelectBuild = BuildModel.Instance.GetBuild(m_CurMoveIsoPosition);
            if (m_LastSelectBuild != null)
            {
                if (m_LastSelectBuild.Lo.IsDismantle && !m_LastSelectBuild.IsDismantling)
                {
                    // Only builds that are dismantlable and not already being dismantled get
                    // tinted, but the reference is kept for any build, so Dismantle can show why
                    // it refuses.
                    m_LastSelectBuild.OverlayColor = SelectColor;
                }
            }
        }
    }

    public void OnMouseRightUpAnyWhere()
    {
        
    }

    public void Dismantle()
    {
        // Works on the proxy's cell, not the cursor; a missing tile returns silently, and a tile
        // that is not Enabled shows a popup.
        var tile = MapModel.Instance.GetTile(m_DraggingProxy.IsoPosition);
        if (tile == null)
        {
            return;
        }
        else if (tile.PartType != MapPartType.Enabled)
        {
            PopMgr.Instance.Show(LaMgr.GetLa("BuildModel_Pop_IsNotEnabled"));
            return;
        }
        
        // Each check below shows its own popup and returns before any gold changes; the order
        // decides which message appears first.
        if (m_LastSelectBuild != null)
        {
            if (!m_LastSelectBuild.Lo.IsDismantle)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("BuildModel_Pop_CantDismantle"));
                return;
            }

            if (m_LastSelectBuild.IsDismantling)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("BuildModel_Pop_IsDismantling"));
                return;
            }
            
            // Example: with 50 gold and a cost of 30 the check passes and 20 gold is left
            // afterwards; with 20 gold the NotEnoughGold popup appears and nothing is charged.
            if (WalletModel.Instance.Gold < m_DismantleLo.BuildCost)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }

            // Rally builds are refused while BattleManager reports at least one battle.
            if (m_LastSelectBuild.Lo.Type == BuildType.Rally)
            {
                if(BattleManager.Instance.GetBattleCount() > 0)
                {
                    PopMgr.Instance.Show(LaMgr.GetLa("BuildModel_Pop_CantDismantleWhenExploring"));
                    return;
                }
            }
            
            
            // The gold popup is skipped when the cost is 0, but the deduction below still runs.
            if (m_DismantleLo.BuildCost != 0)
            {
                var sb = ActorProUtils.GetRewardPopArgs("Dismantle", RewardType.Gold, -m_DismantleLo.BuildCost, null, false);
                if (sb != null)
                {
                    RewardPopManager.Instance.PlayPop(sb, MapManager.Instance.GetWorldPosition(m_LastSelectBuild.IsoPosition));    
                }
            }

            AudioManager.Instance.PlaySound("Build_Dismantle");
            WalletModel.Instance.Gold -= m_DismantleLo.BuildCost;
            UserModel.Instance.AddOtherCostLog(-m_DraggingProxy.Lo.BuildCost);
            m_LastSelectBuild.Dismantle();
            // Clearing the selection stops a repeated click from targeting the same build again.
            m_LastSelectBuild = null;
        }
        else if (tile.RuleType == TileRuleType.Road)
        {
            if (WalletModel.Instance.Gold < m_DismantleLo.BuildCost)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
                return;
            }

            AudioManager.Instance.PlaySound("Build_Dismantle");
            WalletModel.Instance.Gold -= m_DraggingProxy.Lo.BuildCost;
            UserModel.Instance.AddOtherCostLog(-m_DraggingProxy.Lo.BuildCost);
            MapManager.Instance.FillMapTile(m_DraggingProxy.IsoPosition, TileRuleType.Grass, AStarNodeState.Buildable);
            MapManager.Instance.UpdateActorAi();  
        }
        
    }

    public void OnMouseLeftUp()
    {
        var isoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
        // A release on the proxy's own cell confirms the dismantle; a release elsewhere moves the
        // proxy to that cell instead.
        if (m_DraggingProxy.IsoPosition.Equals(isoPosition))
        {
            Dismantle();
            m_IsDragging = false;
            return;
        }

        // Unlike OnUpdate, this releases the previous highlight whenever its config is
        // dismantlable, even while that build is being dismantled.
        if (m_LastSelectBuild != null && m_LastSelectBuild.Lo.IsDismantle)
        {
            m_LastSelectBuild.UpdateValidState();
            m_LastSelectBuild = null;
        }

        //超出格子,隐藏
        if (MapModel.Instance.GetNode(isoPosition) == null)
        {
            m_DraggingProxy.gameObject.SetActive(false);
            m_IsDragging = false;
            return;
        }

        m_LastSelectBuild = BuildModel.Instance.GetBuild(isoPosition);
        if (m_LastSelectBuild != null)
        {
            if (m_LastSelectBuild.Lo.IsDismantle)
            {
                m_LastSelectBuild.OverlayColor = SelectColor;
            }
        }

        m_DraggingProxy.IsoPosition = isoPosition;
        m_DraggingProxy.UpdateOccupationRect();
        m_DraggingProxy.UpdateValidState();

        // Recording the centre cell here is what lets Mouse mode in OnUpdate keep the proxy in
        // place until the camera moves.
        if (m_IsDragging)
        {
            m_ReleaseDragCenterPosition = MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));
            m_IsDragging = false;
        }
    }

    public void OnMouseLeftUpAnyWhere()
    {
        if (m_IsDragging)
        {
            m_ReleaseDragCenterPosition = MapManager.Instance.GetIsoPositionFromMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f));
            m_IsDragging = false;
        }
    }

    public void OnMouseLeftDown()
    {
        var isoPosition = MapManager.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
        // Only a press on the proxy's cell starts a drag; any other press is left for
        // OnMouseLeftUp to handle as a move.
        if (m_DraggingProxy.IsoPosition.Equals(isoPosition))
        {
            m_DragMode = InputBuildDragMode.Mouse;
            m_IsDragging = true;
        }
    }

    public bool OnMouseLeftKeepDown()
    {
        // True while a proxy drag is in progress; InputManager passes this value back to its own
        // caller.
        return m_IsDragging;
    }

    public void OnMouseRightUp()
    {
        CancelDismantle();
    }

    public void OnMouseRightDown()
    {
    }

    public void OnMouseRightKeepDown()
    {
    }

    public void CancelDismantle()
    {
        InputManager.Instance.ChangeModel(InputType.Common);
        m_IsRunning = false;
        if (m_DraggingProxy != null)
        {
            m_DraggingProxy.gameObject.SetActive(false);
        }

        // A build that is already being dismantled keeps its reference and is not refreshed.
        if (m_LastSelectBuild != null)
        {
            if (!m_LastSelectBuild.IsDismantling)
            {
                m_LastSelectBuild.UpdateValidState();
                m_LastSelectBuild = null;
            }
        }

        m_LastMoveIsoPosition = new Vector2Int(9999, 9999);
        GameLogicManager.Instance.RecoverDefaultMenuState();
        MapManager.Instance.ShowActors();
        UpdateManager.Instance.Resume();
    }

    /// <summary>
    /// Both read state created by StartDismantle, so they need it to have run at least once.
    /// </summary>
    public string Name => m_DraggingProxy.Lo.Name;

    public int Cost => m_DismantleLo.BuildCost;
}
