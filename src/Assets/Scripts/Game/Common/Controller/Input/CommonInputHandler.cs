/*
 * Default map input handler: pressing on a tile shows a click marker there, and releasing works
 * out what was clicked. On release, 2D physics first finds the colliders under the cursor, sorted
 * by tag priority and then by height; an actor-tagged hit opens that unit's panel and ends
 * handling. Otherwise the grid cell is checked in a fixed order (building, then Risker unit, then
 * locked map part), and the first match opens its panel and plays a click sound. The exploration
 * and cave panels get callbacks from here that start battles with the chosen fighters.
 */
using System.Linq;
using Common;
using System.Collections.Generic;
using UnityEngine;

public class CommonInputHandler : BaseInputHandler
{
    /// <summary>
    /// Tag priority for sorting hits: InputActor first, InputBuild second, any other tag after
    /// both.
    /// </summary>
    private readonly string[] SortRule = new string[] { "InputActor" ,"InputBuild"};
    
    /// <summary>
    /// Marker proxy shown on the pressed tile, built once from the first Road config.
    /// </summary>
    private BuildProxy m_ClickProxyEffect;
    
    /// <summary>
    /// The last building clicked, kept so its attack area can be turned off when something else is
    /// clicked or the handler exits.
    /// </summary>
    private BuildProxy m_TempClickProxy;
    
    private bool m_IsDragging;
    
    /// <summary>
    /// Hits from the last release, kept in sorted order.
    /// </summary>
    private List<Collider2D> m_HitList;

    public override void StartHandler()
    {
        // Created on the first start only; later starts reuse the marker.
        if (this.m_ClickProxyEffect == null)
        {
            var configList = Model<BuildModel, BuildModelEventType>.Instance.GetConfigLo(BuildType.Road);
                
            this.m_ClickProxyEffect = Model<BuildModel, BuildModelEventType>.Instance.GetNewBuildProxy();
            this.m_ClickProxyEffect.gameObject.name = "MapClicker";

            BuildVo buildVo = new BuildVo();
            buildVo.Id = -1;
            buildVo.BaseId = configList[0].id;
            buildVo.IsoPosition = Vector2Int.zero;
            buildVo.Direction = DirectionType.RightDown;
            
            this.m_ClickProxyEffect.UpdateInfo(buildVo,true);
        
            Singleton<MapManager>.Instance.AddTempBuild(this.m_ClickProxyEffect.gameObject);
            // Stays hidden until a press lands on a tile.
            this.m_ClickProxyEffect.gameObject.SetActive(false);
        }
    }

    public override void ExitHandler()
    {
        this.ResetTempClickProxy();
    }

    /// <summary>
    /// A right release anywhere closes all pop and state panels.
    /// </summary>
    public override void OnMouseRightUpAnyWhere()
    {
        Singleton<UIManager>.Instance.CloseAll(LayerType.PopPanel, false);
        Singleton<UIManager>.Instance.CloseAll(LayerType.StatePanel, false);
    }

    public override void OnMouseLeftDown()
    {
        Vector2Int isoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);
        // Only cells that have a map tile show the marker and play the press sound.
        if (Model<MapModel, MapModelEventType>.Instance.GetTile(isoPosition) != null )
        {
            this.m_ClickProxyEffect.IsoPosition = isoPosition;
            this.m_ClickProxyEffect.gameObject.SetActive(true);
            Singleton<AudioManager>.Instance.PlaySound("Click_MapDown");
        }
    }

    public override void OnMouseLeftUpAnyWhere()
    {
        if (this.m_ClickProxyEffect != null)
        {
            this.m_ClickProxyEffect.gameObject.SetActive(false);
        }
    }

    public override void OnMouseLeftUp()
    {
        if (this.m_ClickProxyEffect != null)
        {
            this.m_ClickProxyEffect.gameObject.SetActive(false);
        }

        // Colliders overlapping the cursor's world point, found through the map camera.
        Collider2D[] hits = Physics2D.OverlapPointAll(Singleton<MapManager>.Instance.Camera.ScreenToWorldPoint(Input.mousePosition));

        if(hits.Length > 0) {

            this.m_HitList = hits.ToList();
            // Sorts by SortRule index, then by world y ascending. Unknown tags get int.MaxValue
            // and sink to the end, and among equal tags the lower world y comes first. Example:
            // tags InputBuild, Untagged, InputActor sort to InputActor, InputBuild, Untagged.
            this.m_HitList = this.m_HitList.OrderBy(e =>
            {
                int index = System.Array.IndexOf(this.SortRule, e.transform.tag);
                if (index >= 0) {
                    return index;
                } else
                {
                    return int.MaxValue;
                }
            }).ThenBy(e =>
            {
                var res=  e.transform.position.y;
                return res;
            }).ToList();

            var hitCount = this.m_HitList.Count;
            for (int i = 0; i < hitCount; i++)
            {
                var hit = this.m_HitList[i];
                var tag = hit.transform.tag;
                // Only InputActor is acted on in this loop; other tags fall through and the loop
                // continues.
                switch (tag)
                {
                    case "InputActor":
                    {
                        var indentify = hit.transform.GetComponent<InputColliderHandler>();
                        
                        if (indentify != null)
                        {
                            // 取消临时建筑选择
                            this.ResetTempClickProxy();

                            // 查找该干员
                            var unit = Singleton<MapManager>.Instance.GetUnit(indentify.Id);

                            if (unit != null)
                            {
                                // Risker units either retarget an open ActorPanel or open a new
                                // one; Visitor units only show a privacy pop.
                                if (unit.UnitType == UnitType.Risker)
                                {
                                    var panel = Singleton<UIManager>.Instance.GetPanel(typeof(ActorPanel)) as ActorPanel;
                                    if (panel != null)
                                    {
                                        panel.ResetActor(indentify.Id);
                                    }
                                    else
                                    {
                                        Singleton<UIManager>.Instance.Open(typeof(ActorPanel),LayerType.StatePanel,new object[]{indentify.Id});
                                    }
                                }
                                else if (unit.UnitType == UnitType.Visitor)
                                {
                                    var popText = LaMgr.GetLa("Visitor_Pop_IsPrivacy");
                                    Singleton<PopMgr>.Instance.Show(popText);
                                }
                            }
                        }
                        // Any InputActor hit ends the release, even one without
                        // InputColliderHandler or whose unit is not found, so the grid checks
                        // below are skipped.
                        return;
                    }
                }
            }
        }

        // Grid checks run only when no actor collider was hit, and their order decides which
        // target wins for a cell.
        Vector2Int isoPosition = Singleton<MapManager>.Instance.GetIsoPositionFromMousePosition(Input.mousePosition);

        // 【点击Build】
        if (this.CheckClickBuild(isoPosition)) {
            Singleton<AudioManager>.Instance.PlaySound("Click_MapDown");
            return;
        }

        // 【点击Actor】
        if (this.CheckClickActor(isoPosition))
        {
            Singleton<AudioManager>.Instance.PlaySound("Click_MapDown");
            return;
        }
        
        // 【点击Map】——强制性：必须在其他建筑之后遍历。
        if (this.CheckClickMapPart(isoPosition))
        {
            Singleton<AudioManager>.Instance.PlaySound("Click_MapDown");
            return;
        }
    }
    
    /// <summary>
    /// Finds the building at the cell and opens the panel that matches its state and type. Returns
    /// true when the click was consumed; a building with no matching case, or a cave on an Unknown
    /// part, returns false so the later checks run. Example: a tower without produces only turns on
    /// its attack area.
    /// </summary>
    private bool CheckClickBuild(Vector2Int isoPosition)
    {
        BuildProxy proxy = Model<BuildModel,BuildModelEventType>.Instance.GetBuild(isoPosition);
        // Turns off the previous building's attack area when the click goes elsewhere; clicking
        // the same building keeps it shown.
        if (this.m_TempClickProxy != null && this.m_TempClickProxy != proxy)
        {
            this.ResetTempClickProxy();
        }
        if (proxy != null)
        {
            // Recorded before the type checks, so even a building that falls through stays the
            // current selection.
            this.m_TempClickProxy = proxy;
            if (proxy.IsDismantling)
            {
                Singleton<UIManager>.Instance.Open(typeof(DismantleTimePanel),new object[]{proxy.Id});
                return true;
            }
            else
            {
                // Any building with produces opens BuildInfoPanel whatever its type; the type
                // switch below is reached only for buildings without produces.
                if (proxy.Lo.Produces != null && proxy.Lo.Produces.Count > 0)
                {
                    switch (proxy.Lo.Type)
                    {
                        default:
                            // ReSharper disable once Unity.PerformanceCriticalCodeInvocation
                            Singleton<UIManager>.Instance.Open(typeof(BuildInfoPanel), LayerType.PopPanel,new object[]{proxy.Id});
                            return true;
                    }
                }
                
                switch (proxy.Lo.Type)
                {
                    case BuildType.Recruit:
                        // ReSharper disable once Unity.PerformanceCriticalCodeInvocation
                        Singleton<UIManager>.Instance.Open(typeof(ImmigrantPanel), LayerType.PopPanel);
                        return true;
                    case BuildType.Home:
                        Singleton<UIManager>.Instance.Open(typeof(HomeBuildInfoPanel),LayerType.StatePanel,new object[]{proxy.Id});
                        return true;
                    case BuildType.Rally:
                        Singleton<UIManager>.Instance.Open(typeof(RallyBuildInfoPanel),LayerType.StatePanel,new object[]{proxy.Id});
                        return true;
                    case BuildType.Hotel:
                        Singleton<UIManager>.Instance.Open(typeof(HotelBuildInfoPanel),LayerType.StatePanel,new object[]{proxy.Id});
                        return true;
                    case BuildType.Cave:
                        // Looks the building up again by Id to read its cell.
                        var caveBuildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(proxy.Id);
                        var mapTile = Model<MapModel, MapModelEventType>.Instance.GetTile(caveBuildProxy.IsoPosition.x, caveBuildProxy.IsoPosition.y);
                        // Caves on an Unknown map part are ignored and fall through to return
                        // false. A cave with a battle config shows the battle view. Otherwise the
                        // explore panel opens with CaveSelectHandler and the proxy Id as callback
                        // data, plus progress when the cave record exists.
                        if (mapTile != null && mapTile.PartType != MapPartType.Unknown)
                        {
                            CaveVo caveVo = Model<CaveModel, CaveModelEventType>.Instance.GetVo(caveBuildProxy.Id);
                            if (caveVo != null && caveVo.ConfigVo != null)
                            {
                                Singleton<UIManager>.Instance.Open(typeof(BattleViewePanel), LayerType.PopPanel,
                                    new object[] {caveVo.ConfigVo.Index});
                            }
                            else
                            {
                                ExplorePanelArgs explorePanelArgs = new ExplorePanelArgs();
                                explorePanelArgs.Title = LaMgr.GetLa("ExplorePanel_TitleText_ToCave");
                                explorePanelArgs.Distance = Model<CaveModel, CaveModelEventType>.Instance.GetCurCaveDistance();
                                explorePanelArgs.Callback = this.CaveSelectHandler;
                                explorePanelArgs.CallbackArgs = caveBuildProxy.Id;
                                if (caveVo != null)
                                {
                                    explorePanelArgs.Progress = this.GetCaveProgress(caveVo);
                                }
                                Singleton<UIManager>.Instance.Open(typeof(ExplorePanel), LayerType.PopPanel,new object[]{explorePanelArgs});
                            }
                            return true;
                        }
                        break;
                    case BuildType.ArrowTower:
                    case BuildType.GunTower:
                    case BuildType.CannonTower:
                        this.m_TempClickProxy.IsShowAttackArea = true;
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Scans all units for a Risker on exactly this cell; the first one found opens ActorPanel or
    /// retargets the open one.
    /// </summary>
    private bool CheckClickActor(Vector2Int isoPosition)
    {
        IUnit unitRes = null;
        var unitStore = Singleton<MapManager>.Instance.GetUnitStore();
        foreach (var unit in unitStore)
        {
            if (unit.Value.UnitType == UnitType.Risker)
            {
                if (unit.Value.IsoPosition.Equals(isoPosition))
                {
                    unitRes = unit.Value;
                    break;
                }
            }
        }

        if (unitRes != null)
        {
            this.ResetTempClickProxy();

            var panel = Singleton<UIManager>.Instance.GetPanel(typeof(ActorPanel)) as ActorPanel;
            if (panel != null)
            {
                panel.ResetActor(unitRes.Id);
            }
            else
            {
                Singleton<UIManager>.Instance.Open(typeof(ActorPanel),LayerType.StatePanel,new object[]{unitRes.Id});
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gated by the User_ExploreUnlock setting: null Content means always on, otherwise its
    /// expression is run and cast to bool. Only non-edge Locked parts are handled; any other tile
    /// clears the building selection and returns false.
    /// </summary>
    private  bool CheckClickMapPart(Vector2Int isoPosition)
    {
        var switch_config_to_map_new_open = GameSettingLO.Get("User_ExploreUnlock");
        
        if (switch_config_to_map_new_open.Content == null || (bool)Singleton<ExpressionManager>.Instance.Run(switch_config_to_map_new_open.Content))
        {
            MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(isoPosition.x, isoPosition.y);
            if (tile != null)
            {
                this.ResetTempClickProxy();
                MapPartVo mapPartVo = tile.PartVo;
                if (!mapPartVo.IsEdge && mapPartVo.Type == MapPartType.Locked)
                {
                    ExploreVo exploreVo =
                        Model<ExploreModel, ExploreModelEventType>.Instance.GetExploreVo(mapPartVo);
                    // A part with an existing battle config shows the battle view. Otherwise the
                    // explore panel opens with ExploreSelectHandler and the part as callback data.
                    if (exploreVo != null && exploreVo.ConfigVo != null)
                    {
                        Singleton<UIManager>.Instance.Open(typeof(BattleViewePanel), LayerType.PopPanel,
                            new object[] {exploreVo.ConfigVo.Index});
                    }
                    else
                    {
                        ExplorePanelArgs explorePanelArgs = new ExplorePanelArgs();
                        explorePanelArgs.Title = LaMgr.GetLa("ExplorePanel_TitleText_ToMap");
                        explorePanelArgs.Distance =
                            Model<ExploreModel, ExploreModelEventType>.Instance.GetCurExploreDistance();
                        explorePanelArgs.Callback = this.ExploreSelectHandler;
                        explorePanelArgs.CallbackArgs = mapPartVo;
                        if (exploreVo != null)
                        {
                            explorePanelArgs.Progress = this.GetExploreProgress(exploreVo);
                        }

                        Singleton<UIManager>.Instance.Open(typeof(ExplorePanel), LayerType.PopPanel, new object[]{explorePanelArgs});
                    }
                    return true;
                }
            }
        }
        return false;
    }

    private void ResetTempClickProxy()
    {
        if (this.m_TempClickProxy != null)
        {
            this.m_TempClickProxy.IsShowAttackArea = false;
        }
    }

    /// <summary>
    /// Runs after fighters are chosen. It needs at least one fighter and at least one Unlocked part
    /// among the four neighbors; otherwise it shows a red failure pop and starts nothing.
    /// </summary>
    private void ExploreSelectHandler(List<long> fighters,object args)
    {
        if (fighters != null && fighters.Count > 0)
        {
            MapPartVo mapPartVo = (MapPartVo) args;
            Vector2Int isoPosition = new Vector2Int(mapPartVo.x, mapPartVo.y);
            bool isCanExplore = false;
            for (int i = 0; i < MapType.FourDirection.Length; i++)
            {
                var aroundVo = Model<MapModel, MapModelEventType>.Instance.GetMapPart(isoPosition+MapType.FourDirection[i]);
                if (aroundVo != null && aroundVo.Type == MapPartType.Unlocked)
                {
                    isCanExplore = true;
                    break;
                }
            }

            if (!isCanExplore)
            {
                var popText = ColorUtils.SetTextColor(LaMgr.GetLa("Explore_Pop_StartFail"), Color.red);
                Singleton<PopMgr>.Instance.Show(popText);
                return;
            }
            
            Model<ExploreModel, ExploreModelEventType>.Instance.CreateExploreBattle(mapPartVo, fighters);
        }
    }

    /// <summary>
    /// Progress is killed over total. Enemies left across all events are summed and subtracted from
    /// MaxEnemy, and the result is also written to vo.Killed. Example: MaxEnemy 10 with events
    /// holding 3 and 2 enemies gives Killed 5 and progress 0.5.
    /// </summary>
    private float GetCaveProgress(CaveVo vo)
    {
        var count = 0;
        for (int i = 0; i < vo.Events.Count; i++)
        {
            BattleEventVo battleEventVo = vo.Events[i];
            count += battleEventVo.Enemies.Count;
        }
				
        vo.Killed = vo.MaxEnemy - count;
        return (float) vo.Killed / (float) vo.MaxEnemy;
    }
    
    
    /// <summary>
    /// Same computation as GetCaveProgress, for an explore record.
    /// </summary>
    private float GetExploreProgress(ExploreVo vo)
    {
        var count = 0;
        for (int i = 0; i < vo.Events.Count; i++)
        {
            BattleEventVo battleEventVo = vo.Events[i];
            count += battleEventVo.Enemies.Count;
        }
				
        vo.Killed = vo.MaxEnemy - count;
        return (float) vo.Killed / (float) vo.MaxEnemy;
    }

    /// <summary>
    /// args is the cave proxy Id, passed as long by CheckClickBuild. A battle is created only when
    /// fighters were chosen.
    /// </summary>
    private void CaveSelectHandler(List<long> fighters,object args)
    {
        if (fighters != null && fighters.Count > 0)
        {
            long proxyId = (long) args;
            Model<CaveModel,CaveModelEventType>.Instance.CreateBattle(proxyId, fighters);
        }
    }
}
