/*
 * Drives the game's top-level flow. NewGame clears the user cache and creates a user, and LoadGame
 * clears the model caches and loads a save slot; both then switch to the Game stage. InitModels
 * registers the listed models with ModelManager and initialises their cache data. InitGameMap sets
 * up the map and the models that depend on it, then shows the standing menus. The menu methods
 * hide or restore those menus around build tools, and GameOver pauses updates and returns to login
 * once the alert is confirmed.
 */
using UnityEngine;

/// <summary>
/// 游戏流程：新游戏、读档、进入地图时初始化各模型、建造菜单状态、回到登录和游戏结束
/// </summary>
public class GameLogicManager : Singleton<GameLogicManager>
{
    // 游戏中常驻的菜单
    private static readonly System.Type[] MenuPanels = { typeof(BottomMenuPanel), typeof(DateMenuPanel), typeof(TaskMenuPanel), typeof(PushRewardPanel) };

    /// <summary>
    /// 新游戏
    /// </summary>
    public void NewGame(string name, GameModeType type)
    {
        Singleton<UserCacheMananger>.Instance.ClearCache();
        Model<UserModel, UserModelEventType>.Instance.CreateUser(name, type);
        Singleton<StageManager>.Instance.ChangeStage(StageType.Game);
    }

    /// <summary>
    /// 读取存档
    /// </summary>
    public void LoadGame(int index)
    {
        // A slot index with no save returns without changing any state.
        if (Singleton<UserCacheMananger>.Instance.GetFileVo(index) == null)
        {
            return;
        }
        // Model caches are cleared first, so the save loads into empty caches.
        Singleton<ModelManager>.Instance.ClearModelCache();
        Singleton<UserCacheMananger>.Instance.LoadGame(index);
        Singleton<StageManager>.Instance.ChangeStage(StageType.Game);
    }

    /// <summary>
    /// 初始化所有模型的缓存数据（按依赖顺序注册）
    /// </summary>
    public void InitModels()
    {
        // Models are added in array order, and InitModelCacheData runs only after all of them are
        // added, so a new model must be placed in the right spot in this order.
        IModel[] models =
        {
            Model<VersionUpperModel, BaseModelEvent>.Instance,
            Model<SystemModel, BaseModelEvent>.Instance,
            Model<UserModel, UserModelEventType>.Instance,
            Model<WalletModel, WalletModelEvent>.Instance,
            Model<BattleModel, BaseModelEvent>.Instance,
            Model<DefenseModel, DefenseModelEventType>.Instance,
            Model<MapModel, MapModelEventType>.Instance,
            Model<BuildModel, BuildModelEventType>.Instance,
            Model<ItemModel, BaseModelEvent>.Instance,
            Model<JobModel, BaseModelEvent>.Instance,
            Model<RiskerModel, RiskerModelEvent>.Instance,
            Model<CaveModel, CaveModelEventType>.Instance,
            Model<ExploreModel, ExploreModelEventType>.Instance,
            Model<VisitorModel, VisitorModelEventType>.Instance,
            Model<WildEnemyModel, WildEnemyModelEvent>.Instance,
            Model<RewardModel, BaseModelEvent>.Instance,
            Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance,
            Model<PushRewardModel, PushRewardModelEventType>.Instance,
            Model<GuideModel, GuideModelEventType>.Instance,
            Model<TaskModel, TaskModelEvent>.Instance,
            Model<AdModel, AdModelEventType>.Instance,
        };
        for (int i = 0; i < models.Length; i++)
        {
            Singleton<ModelManager>.Instance.AddModel(models[i]);
        }
        Singleton<ModelManager>.Instance.InitModelCacheData();
    }

    /// <summary>
    /// 初始化地图场景，启动没有其他入口的模块
    /// </summary>
    public void InitGameMap(Transform mapRoot)
    {
        // MapModel and BattleModel take mapRoot and are set up before MapManager places the map
        // actors; the Init calls after that run once the actors exist.
        Model<MapModel, MapModelEventType>.Instance.Init(mapRoot);
        Model<BattleModel, BaseModelEvent>.Instance.InitBattleStageInfo(mapRoot);
        Model<BuildModel, BuildModelEventType>.Instance.Init();
        Singleton<MapManager>.Instance.InitMapActors();
        Model<CaveModel, CaveModelEventType>.Instance.Init();
        Model<ExploreModel, ExploreModelEventType>.Instance.Init();
        Model<VisitorModel, VisitorModelEventType>.Instance.Init();
        Model<WildEnemyModel, WildEnemyModelEvent>.Instance.Init();
        Model<PushRewardModel, PushRewardModelEventType>.Instance.Init();
        Singleton<RewardPopManager>.Instance.Init();
        RecoverDefaultMenuState();
    }

    /// <summary>
    /// 建造工具使用中：收起常驻菜单和弹出界面
    /// </summary>
    public void SetBuildingMenuState()
    {
        // Pop-up panels are closed outright, while menu panels are only hidden, so
        // RecoverDefaultMenuState can show them again.
        Singleton<UIManager>.Instance.CloseAll(LayerType.PopPanel);
        for (int i = 0; i < MenuPanels.Length; i++)
        {
            // 底部菜单留下建造花费信息，只收起操作按钮
            if (MenuPanels[i] == typeof(BottomMenuPanel))
            {
                // The null-conditional call skips this step when no BottomMenuPanel is found.
                Singleton<UIManager>.Instance.GetPanel<BottomMenuPanel>()?.HideOperate();
                continue;
            }
            Singleton<UIManager>.Instance.HideUI(MenuPanels[i]);
        }
    }

    /// <summary>
    /// 恢复常驻菜单
    /// </summary>
    public void RecoverDefaultMenuState()
    {
        for (int i = 0; i < MenuPanels.Length; i++)
        {
            // Menus that are already open are just shown again, and missing ones are opened on the
            // Menu layer, so this also works on the first entry to the map.
            if (Singleton<UIManager>.Instance.IsOpen(MenuPanels[i]))
            {
                Singleton<UIManager>.Instance.ShowUI(MenuPanels[i]);
            }
            else
            {
                Singleton<UIManager>.Instance.Open(MenuPanels[i], LayerType.Menu);
            }
        }
        // This undoes HideOperate from SetBuildingMenuState.
        Singleton<UIManager>.Instance.GetPanel<BottomMenuPanel>()?.ShowOperate();
    }

    /// <summary>
    /// 回到登录界面
    /// </summary>
    public void BackToLoginPanel()
    {
        // Updates are resumed here because GameOver pauses them before this point is reached.
        Singleton<UpdateManager>.Instance.Resume();
        Singleton<ModelManager>.Instance.ClearModelCache();
        Singleton<StageManager>.Instance.ChangeStage(StageType.Login);
    }

    /// <summary>
    /// 招募建筑被摧毁，游戏结束
    /// </summary>
    public void GameOver()
    {
        // Updates stay paused until the alert's confirm handler returns to login.
        Singleton<UpdateManager>.Instance.Pause();
        AlertPanel.Alert(AlertPanelType.Alert, LaMgr.GetLa("GameOver_Alert")).AddSureHandler(GameOverSureHandler);
    }

    private void GameOverSureHandler(object[] args)
    {
        BackToLoginPanel();
    }
}
