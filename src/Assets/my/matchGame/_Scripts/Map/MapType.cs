/*
 * Static tables shared by the map code. They cover placement feedback and health bar colours,
 * audio keys, unit scales and collider sizes, and the isometric cell size that every world
 * conversion uses. They also hold direction tables, sorting orders and a fallback road.
 * MapCellOffset (0.5, 0.28, 0.5) is half a cell's width, height and depth. ValidTileRuleDirection
 * maps each TileRuleDirectionType value to a unit step, with Center mapping to zero. The readonly
 * modifier fixes only the references, so the contents of these arrays, lists and dictionaries are
 * shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildColorType
{
    /// <summary>
    /// Placement feedback colours: red for disabled, yellow for warning, green for enabled.
    /// </summary>
    public static readonly Color DisableColor = Color.red;

    public static readonly Color WarningColor = Color.yellow;

    public static readonly Color EnableColor = Color.green;
}

/// <summary>
/// 音乐类型
/// </summary>
public class GameAudioType
{
    /// <summary>
    /// 战斗背景音乐
    /// </summary>
    public const string Bgm_Battle = "BattleBgm";

    /// <summary>
    /// 游戏内背景音乐
    /// </summary>
    public const string Bgm_Game = "GameBgm";

    /// <summary>
    /// Sound_ClickDown and Sound_ClickMap below hold the same key string, so they name the same
    /// clip.
    /// </summary>
    public const string Bgm_Op = "OpBgm";

    /// <summary>
    /// 点击音效
    /// </summary>
    public const string Sound_ClickDown = "Click_MapDown";

    /// <summary>
    /// 关闭弹框
    /// </summary>
    public const string Sound_ClosePage = "Close_Page";

    /// <summary>
    /// 移动建筑
    /// </summary>
    public const string Sound_BuildMove = "Build_Move";

    /// <summary>
    /// 放置建筑
    /// </summary>
    public const string Sound_BuildPut = "Build_Put";

    /// <summary>
    /// 拆除建筑
    /// </summary>
    public const string Sound_Dismantle = "Build_Dismantle";

    /// <summary>
    /// 城镇建筑
    /// </summary>
    public const string Sound_ClickMap = "Click_MapDown";
}

/// <summary>
/// 地图编辑器常量
/// </summary>
public class MapType
{
    /// <summary>
    /// 闲置 放大倍率 
    /// </summary>
    public const float RiskerIdleScale = 0.15f;

    /// <summary>
    /// 战斗中 放大倍率 
    /// </summary>
    public const float RiskerInBattleScale = 0.3f;

    /// <summary>
    /// 战斗中 宝箱放大倍率 
    /// </summary>
    public const float BattleBoxScale = 0.3f;

    /// <summary>
    /// 战斗中 boss放大倍率 
    /// </summary>
    public const float BattleBossScale = 0.5f;

    /// <summary>
    /// 战斗中 敌人小怪放大倍率 
    /// </summary>
    public const float BattleEnemyScale = 0.3f;

    /// <summary>
    /// 野图 Boss 大小倍率
    /// </summary>
    public const float WildBossScale = 0.25f;

    /// <summary>
    /// 野图 刷怪  大小倍率
    /// </summary>
    public const float WildEnemyScale = 0.15f;

    /// <summary>
    /// 建筑物点击范围碰撞体半径
    /// </summary>
    public const float BuildColliderRadius = 0.2f;

    /// <summary>
    /// 角色点击范围碰撞体半径
    /// </summary>
    public const float ActorColliderRadius = 0.2f;

    /// <summary>
    /// 建筑物碰撞体的Y坐标偏移 让点击位置偏移到胸口的位置，方便点击
    /// </summary>
    public const float BuildColliderOffsetY = 0.15f;

    /// <summary>
    /// 角色碰撞体的Y坐标偏移 让点击位置偏移到胸口的位置，方便点击
    /// </summary>
    public const float ActorColliderOffsetY = 0.2f;





    /// <summary>
    /// 游戏速度 显示的倍率
    /// </summary>
    public static readonly float[] GameSpeedRate = { 1f, 2f, 5f };



    /// <summary>
    /// 拖拽时，xy为0，即自身所在节点，+1为往右，+2为往右再往右边一格
    /// </summary>
    public const int FindNearRoadRange = 15;


    /// <summary>
    /// 地图格子上的偏移坐标
    /// </summary>
    public static readonly Vector3 MapCellOffset = new Vector3(0.5f, 0.28f, 0.5f);

    /// <summary>
    /// 移动信息，随机范围宽度
    /// </summary>
    public static readonly float MoveRandomOffset = 0.15f;

    /// <summary>
    /// Order is up, right, down, left, so consecutive entries turn clockwise on the grid.
    /// </summary>
    public static readonly Vector2Int[] FourDirection = { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };
    /// <summary>
    /// The four diagonal steps, also clockwise, starting from (1,1).
    /// </summary>
    public static readonly Vector2Int[] FourSideDirection = { new Vector2Int(1, 1), new Vector2Int(1, -1), new Vector2Int(-1, -1), new Vector2Int(-1, 1) };
    /// <summary>
    /// The four straight steps followed by the four diagonals, in the same orders as the two arrays
    /// above.
    /// </summary>
    public static readonly Vector2Int[] EightDirection = { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left, new Vector2Int(1, 1), new Vector2Int(1, -1), new Vector2Int(-1, -1), new Vector2Int(-1, 1) };

    /// <summary>
    /// 有效方向数字，对应四方位坐标
    /// </summary>
    public static readonly Dictionary<int, Vector2Int> ValidTileRuleDirection =
        new Dictionary<int, Vector2Int>()
        {
            {
                (int) TileRuleDirectionType.Right, Vector2Int.right
            },
            {
                (int) TileRuleDirectionType.Down, Vector2Int.down
            },
            {
                (int) TileRuleDirectionType.Left, Vector2Int.left
            },
            {
                (int) TileRuleDirectionType.Up, Vector2Int.up
            },
            {
                (int) TileRuleDirectionType.LeftTop, new Vector2Int(-1, 1)
            },
            {
                (int) TileRuleDirectionType.RightTop, Vector2Int.one
            },
            {
                (int) TileRuleDirectionType.LeftBottom, new Vector2Int(-1, -1)
            },
            {
                (int) TileRuleDirectionType.RightBottom, new Vector2Int(1, -1)
            },
            {
                (int) TileRuleDirectionType.Center, Vector2Int.zero
            },
        };

    /// <summary>
    /// Compass directions map to grid steps as East (0,-1), South (-1,0), West (0,1) and North
    /// (1,0).
    /// </summary>
    public static readonly Dictionary<TownDirType, Vector2Int> ValidTownDirection =
        new Dictionary<TownDirType, Vector2Int>() {
            {
                TownDirType.East, Vector2Int.down
            },
            {
                TownDirType.South, Vector2Int.left
            },
            {
                TownDirType.West, Vector2Int.up
            },
            {
                TownDirType.North, Vector2Int.right
            }
        };

    /// <summary>
    /// Each entry is the opposite step of the same key in ValidTownDirection, e.g. East (0,1)
    /// against (0,-1).
    /// </summary>
    public static readonly Dictionary<TownDirType, Vector2Int> NegativeValidTownDirection =
        new Dictionary<TownDirType, Vector2Int>() {
            {
                TownDirType.East, Vector2Int.up
            },
            {
                TownDirType.South, Vector2Int.right
            },
            {
                TownDirType.West, Vector2Int.down
            },
            {
                TownDirType.North, Vector2Int.left
            }
        };

    /// <summary>
    /// Nine vertices: entries 0 to 3 are the left, top, right and bottom corners of one cell's
    /// diamond at z = -0.5. Entry 4 repeats corner 0, and entries 5 to 8 are the same diamond at z
    /// = +0.5. The diamond spans 1.0 by 0.56, which matches the spacing GetWorldPosition gives
    /// neighbouring cells.
    /// </summary>
    public static readonly Vector3[] RallyMeshVertives =
    {
        new Vector3(-MapCellOffset.x, 0, -MapCellOffset.z),
        new Vector3(0, MapCellOffset.y, -MapCellOffset.z),
        new Vector3(MapCellOffset.x, 0, -MapCellOffset.z),
        new Vector3(0, -MapCellOffset.y, -MapCellOffset.z),

        new Vector3(-MapCellOffset.x, 0, -MapCellOffset.z),
        new Vector3(-MapCellOffset.x, 0, MapCellOffset.z),
        new Vector3(0, MapCellOffset.y, MapCellOffset.z),
        new Vector3(MapCellOffset.x, 0, MapCellOffset.z),
        new Vector3(0, -MapCellOffset.y, MapCellOffset.z),

        
    };

     /// <summary>
    /// 战斗场景初始y偏移
    /// </summary>
    public const float BattleStageInitY = -10f;

    /// <summary>
    /// 战斗场景单坐标高度
    /// </summary>
    public const float BattleStageHeight = -5f;

    /// <summary>
    /// 战斗场景地形z轴
    /// </summary>
    public const float BattleStageTileZ = 5f;


    /// <summary>
    /// 范围缩小倍率，20 / 40 * 0.4f，标记格子，防犯错，如果当格子为35，请填0.5f
    /// </summary>
    public const float RangeScale = 0.4f;

    /// <summary>
    /// 范围方形缩小倍率
    /// </summary>
    public const float RectRangeScale = 1.5f;

    /// <summary>
    /// Prefab name strings used as lookup keys.
    /// </summary>
    public const string RiskerSkinPrefabName = "RiskerSkin";

    public const string BoxSkinPrefabName = "BoxSkin";

    /// <summary>
    /// Tags for actors and builds, in that order.
    /// </summary>
    public static readonly TagType[] RangeCareTags = { TagType.MapActor, TagType.MapBuild };

    /// <summary>
    /// 地图对象显示层级，地图格子是 -1000
    /// </summary>
    public const int SortingOrder_Actor = 0;
    /// <summary>
    /// 建筑排序
    /// </summary>
    public const int SortingOrder_Build = 0;
    /// <summary>
    /// 已选中的
    /// </summary>
    public const int SortingOrder_SelectBuild = 1;
    /// <summary>
    /// 建筑气泡血条
    /// </summary>
    public const int SortingOrder_ActorPop = 1;
    /// <summary>
    /// 建筑 苦力进度
    /// </summary>
    public const int SortingOrder_WorkerProgress = 2;
    /// <summary>
    /// 建筑 灰色
    /// </summary>
    public const int SortingOrder_BuildDisabled = 3;
    /// <summary>
    /// 奖励气泡排序
    /// </summary>
    public const int SortingOrder_RewardPop = 4;

    /// <summary>
    /// 兵营锁
    /// </summary>
    public readonly static Color LockBuildColor = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// 没有路径时，默认为这条路径
    /// </summary>
    public readonly static List<Vector2Int> DefaultRoad = new List<Vector2Int>()
    {
        new Vector2Int(0, 3),
        new Vector2Int(1, 3),
        new Vector2Int(2, 3),
        new Vector2Int(3, 3),
        new Vector2Int(4, 0),
        new Vector2Int(4, 1),
        new Vector2Int(4, 2),
        new Vector2Int(4, 3),
        new Vector2Int(4, 4),
        new Vector2Int(4, 5),
        new Vector2Int(5, 1)
    };

    /// <summary>
    /// 血条颜色（忠诚）
    /// </summary>
    public readonly static Color FriendForceHpColor = new Color(0, 0.783f, 0.015f);

     /// <summary>
    /// 血条颜色（敌对）
    /// </summary>
    public readonly static Color EnemyForceHpColor = new Color(0.784f, 0.17f, 0f);
}
