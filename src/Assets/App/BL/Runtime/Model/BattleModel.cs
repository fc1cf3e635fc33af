/*
 * Builds the battle stats for enemies, bosses and buildings from per-type factor objects, and
 * holds the battle scene's root transform and camera. InitModelCacheData creates the seven factor
 * objects once, and every stat method reads from them, so it must run before any Get call. Enemy
 * and boss stats come from a base value plus a floored growth value times an adjusted level, and
 * building stats from base plus growth times (level - 1). UpdateBuildPro writes the new stats into
 * live building proxies taken from BuildModel, keeping each one's current health ratio.
 * InitBattleStageInfo must run before RootTransform or Camera are read.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Common;
using GameLogic;

/// <summary>
/// 怪物模块模型
/// 配置使用
/// </summary>
public class BattleModel : Model<BattleModel, BaseModelEvent>
{
    /// <summary>
    /// 普通怪属性因子
    /// </summary>
    private EnemyProFactor m_EnemyProFactor;
    /// <summary>
    /// BOSS属性因子
    /// </summary>
    private BossProFactor m_BossProFactor;
    /// <summary>
    /// 普通建筑属性因子
    /// </summary>
    private BuildProFactor m_BuildProFactor;
    /// <summary>
    /// 城墙属性因子
    /// </summary>
    private BuildProFactor m_WallProFactor;
    /// <summary>
    /// 弓箭塔属性因子
    /// </summary>
    private BuildProFactor m_ArrowTowerProFactor;
    /// <summary>
    /// 枪塔属性因子
    /// </summary>
    private BuildProFactor m_GunTowerProFactor;
    /// <summary>
    /// 加农炮属性因子
    /// </summary>
    private BuildProFactor m_CannonTowerProFactor;
    /// <summary>
    /// 非常规建筑列表
    /// </summary>
    private static readonly List<BuildType> NotCommonBuildTypes = new List<BuildType>()
    {
        BuildType.Wall,BuildType.ArrowTower,BuildType.GunTower,BuildType.CannonTower,BuildType.Decorate,BuildType.Cave,
    };

    #region 战场属性
    /// <summary>
    /// 战场根节点
    /// </summary>
    private Transform m_Root;
    /// <summary>
    /// 战场摄像机
    /// </summary>
    private Camera m_Camera;
    public Transform RootTransform
    {
        get { return m_Root; }
    }
    public Camera Camera
    {
        get { return m_Camera; }
    }
    #endregion

    #region 数据名
    public override string ModelName
    {
        get
        {
            return "BattleModel";
        }
    }
    #endregion

    #region 初始化
    public override void InitModelCacheData()
    {
        InitDefaultActorProSetting();
    }
    /// <summary>
    /// Expects a child named "BattleTransform" that holds a child "BattleCamera" with a Camera
    /// component; if either is missing, the Find or GetComponent result is null and the next call
    /// on it throws. The camera starts hidden.
    /// </summary>
    public void InitBattleStageInfo(Transform    transform)
    {
        m_Root = transform.Find("BattleTransform");
        m_Camera = m_Root.Find("BattleCamera").GetComponent<Camera>();
        m_Camera.gameObject.SetActive(false);
    }
    /// <summary>
    /// 初始化战斗模型配置
    /// </summary>
    private void InitDefaultActorProSetting()
    {
        // Each factor is created only when its field is still null, so calling this again keeps
        // the factors already loaded. The string passed to BuildProFactor.Init selects which
        // building set the factor loads.
        if (m_EnemyProFactor == null)
        {
            m_EnemyProFactor = new EnemyProFactor();
            m_EnemyProFactor.Init();
        }

        if (m_BossProFactor == null)
        {
            m_BossProFactor = new BossProFactor();
            m_BossProFactor.Init();
        }

        if (m_BuildProFactor == null)
        {
            m_BuildProFactor = new BuildProFactor();
            m_BuildProFactor.Init("Build");
        }

        if (m_WallProFactor == null)
        {
            m_WallProFactor = new BuildProFactor();
            m_WallProFactor.Init("Wall");
        }


        if (m_ArrowTowerProFactor == null)
        {
            m_ArrowTowerProFactor = new BuildProFactor();
            m_ArrowTowerProFactor.Init("ArrowTower");
        }

        if (m_GunTowerProFactor == null)
        {
            m_GunTowerProFactor = new BuildProFactor();
            m_GunTowerProFactor.Init("GunTower");
        }

        if (m_CannonTowerProFactor == null)
        {
            m_CannonTowerProFactor = new BuildProFactor();
            m_CannonTowerProFactor.Init("CannonTower");
        }
    }

    /// <summary>
    /// Reads two game settings and parses their Content as integers into (min, max); int.Parse
    /// throws if a setting is not a plain integer.
    /// </summary>
    private Vector2Int GetProRange(string minKey, string maxKey)
    {
        var minLo = GameSettingLO.Get(minKey);
        var maxLo = GameSettingLO.Get(maxKey);
        return new Vector2Int(int.Parse(minLo.Content), int.Parse(maxLo.Content));
    }

    /// <summary>
    /// Single-key form of the range: the one parsed value is used as both min and max, e.g. "7"
    /// gives (7, 7).
    /// </summary>
    private Vector2Int GetProRange(string key)
    {
        int val = int.Parse(GameSettingLO.Get(key).Content);
        return new Vector2Int(val, val);
    }

    #endregion

    #region 怪物属性
    /// <summary>
    /// 获取怪物的数据
    /// </summary>
    /// <param name="skin"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public EnemyVo GetEnemyRewardBox(string skin, string name)
    {
        // Reward-box enemies are fixed at level 1 and get the weak stat set (1 HP, everything else
        // 0) in place of factor-based stats, though growth values are still filled in.
        EnemyVo enemyVo = new EnemyVo();
        // Ids come from SystemModel's counter under MapModel's model name, so enemies share an id
        // sequence with whatever else draws ids under that name. The skin reuses the same id.
        enemyVo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
        enemyVo.IsBoss = false;
        enemyVo.SkinVo = new SkinVo();
        enemyVo.SkinVo.PrefabName = skin;
        enemyVo.SkinVo.Id = enemyVo.Id;
        enemyVo.SkinVo.Name = name;
        enemyVo.Level = 1;
        enemyVo.GrowProVo = GetEnemyGrowBattleProVo();
        enemyVo.ProVo = GetWeakEnemyBaseBattleProVo();
        return enemyVo;
    }

    public EnemyVo GetEnemyVo(int level, string skin, string name, bool isReverse, float atkRange)
    {
        EnemyVo enemyVo = new EnemyVo();
        enemyVo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
        enemyVo.SkinVo = new SkinVo();
        enemyVo.SkinVo.PrefabName = skin;
        enemyVo.SkinVo.IsReverse = isReverse;
        enemyVo.SkinVo.Id = enemyVo.Id;
        enemyVo.SkinVo.Name = name;
        enemyVo.IsBoss = false;
        enemyVo.Level = level;
        enemyVo.GrowProVo = GetEnemyGrowBattleProVo();
        // Growth is computed first because the base stats are derived from it.
        enemyVo.ProVo = GetEnemyBaseBattleProVo(enemyVo.GrowProVo, level, atkRange);
        return enemyVo;
    }
    /// <summary>
    /// 获取Boss对象数据
    /// </summary>
    /// <param name="level"></param>
    /// <param name="skin"></param>
    /// <param name="name"></param>
    /// <param name="isReverse"></param>
    /// <param name="atkRange"></param>
    /// <returns></returns>
    public EnemyVo GetBossVo(int level, string skin, string name, bool isReverse, float atkRange)
    {
        EnemyVo enemyVo = new EnemyVo();
        enemyVo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
        
        enemyVo.SkinVo = new SkinVo();
        enemyVo.SkinVo.PrefabName = skin;
        enemyVo.SkinVo.IsReverse = isReverse;
        enemyVo.SkinVo.Id = enemyVo.Id;
        enemyVo.SkinVo.Name = name;
        // Only bosses get a Name; regular enemies leave it unset.
        enemyVo.Name = "Boss";
        enemyVo.IsBoss = true;
        enemyVo.Level = level;
        enemyVo.GrowProVo = GetBossGrowBattleProVo();
        enemyVo.ProVo = GetBossBaseBattleProVo(enemyVo.GrowProVo, level, atkRange);
        return enemyVo;
    }
    /// <summary>
    /// 获取怪物初始属性数据
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public UnitProVo GetEnemyBaseBattleProVo(UnitProVo growVo, int level, float atkRange)
    {
        // For any level of 1 or more this yields level - 1, so level 1 gets pure base stats.
        // Example: base HP 100, HP growth 20, level 5 becomes 4, so HpMax = 100 + 20 * 4 = 180.
        level = Mathf.Clamp(level, 0, level - 1);

        UnitProVo enemyPro = new UnitProVo();
        enemyPro.HpMax = Mathf.FloorToInt(m_EnemyProFactor.GetBaseHp() + growVo.Hp * level);
        // Units start at full health.
        enemyPro.Hp = enemyPro.HpMax;
        enemyPro.Atk = Mathf.FloorToInt(m_EnemyProFactor.GetBaseAtk() + growVo.Atk * level);
        enemyPro.Def = Mathf.FloorToInt(m_EnemyProFactor.GetBaseDef() + growVo.Def * level);
        enemyPro.AtkSpeed = m_EnemyProFactor.AttackSpeed;
        enemyPro.ViewRange = m_EnemyProFactor.ViewRange;
        enemyPro.AtkRange = m_EnemyProFactor.AttackRange;
        enemyPro.MoveSpeed = m_EnemyProFactor.MoveSpeed;
        // The atkRange argument replaces the factor's attack range set just above, so the caller
        // decides the final range.
        enemyPro.AtkRange = atkRange;
        return enemyPro;
    }
    /// <summary>
    /// 获取怪物成长系数
    /// </summary>
    /// <returns></returns>
    public UnitProVo GetEnemyGrowBattleProVo()
    {
        UnitProVo enemyGrow = new UnitProVo();
        // Growth values are floored to whole numbers here, before being multiplied by level; a
        // growth of 12.7 adds 12 per level.
        enemyGrow.Hp      = Mathf.FloorToInt(m_EnemyProFactor.GetHpGrow());
        enemyGrow.Atk     = Mathf.FloorToInt(m_EnemyProFactor.GetAtkGrow());
        enemyGrow.Def     = Mathf.FloorToInt(m_EnemyProFactor.GetDefGrow());
        return enemyGrow;
    }

    private UnitProVo GetWeakEnemyBaseBattleProVo()
    {
        UnitProVo enemyPro = new UnitProVo();
        enemyPro.HpMax = 1;
        enemyPro.Hp = 1;
        enemyPro.Atk = 0;
        enemyPro.Def = 0;
        enemyPro.AtkSpeed = 0;
        enemyPro.ViewRange = 0;
        enemyPro.AtkRange = 0;
        enemyPro.MoveSpeed = 0;
        return enemyPro;
    }
    #endregion

    #region Boss属性
    /// <summary>
    /// 获取Boss初始属性数据
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    private UnitProVo GetBossBaseBattleProVo(UnitProVo growVo, int level, float atkRange)
    {
        // Same level adjustment as regular enemies: level 3 becomes 2, giving base + growth * 2.
        level = Mathf.Clamp(level, 0, level - 1);

        UnitProVo enemyPro = new UnitProVo();
        enemyPro.HpMax = Mathf.FloorToInt(m_BossProFactor.GetBaseHp() + growVo.Hp * level);
        enemyPro.Hp = enemyPro.HpMax;
        enemyPro.Atk = Mathf.FloorToInt(m_BossProFactor.GetBaseAtk() + growVo.Atk * level);
        enemyPro.Def = Mathf.FloorToInt(m_BossProFactor.GetBaseDef() + growVo.Def * level);
        enemyPro.AtkSpeed = m_BossProFactor.AtkSpeed;
        enemyPro.ViewRange = m_BossProFactor.ViewRange;
        enemyPro.AtkRange = m_BossProFactor.AtkRange;
        enemyPro.MoveSpeed = m_BossProFactor.MoveSpeed;
        // As with regular enemies, the caller's atkRange wins over the boss factor's range.
        enemyPro.AtkRange = atkRange;
        return enemyPro;
    }
    /// <summary>
    /// 获取Boss的成长属性
    /// </summary>
    /// <returns></returns>
    private UnitProVo GetBossGrowBattleProVo()
    {
        UnitProVo enemyGrow = new UnitProVo();
        enemyGrow.Hp = Mathf.FloorToInt(m_BossProFactor.GetHpGrow());
        enemyGrow.Atk = Mathf.FloorToInt(m_BossProFactor.GetAtkGrow());
        enemyGrow.Def = Mathf.FloorToInt(m_BossProFactor.GetDefGrow());
        return enemyGrow;
    }
    /// <summary>
    /// 获取建筑属性值
    /// </summary>
    /// <param name="type"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public UnitProVo GetBuildProVo(BuildType type, int level)
    {
        // Example: base HP 500, HP growth 50, level 3 gives HpMax = floor(500 + 50 * 2) = 600.
        // Unlike enemies, MoveSpeed and ViewRange are not set, and SputterRange comes from the
        // factor.
        UnitProVo vo = new UnitProVo();
        // GetBuildFactor returns the generic building factor for any type without its own case, so
        // walls and the three tower types get special values and every other type shares one set.
        var factor = GetBuildFactor(type);
        if (factor != null)
        {
            vo.HpMax = Mathf.FloorToInt(factor.GetBaseHp() + factor.GetHpGrow() * (level - 1));
            vo.Hp = vo.HpMax;
            vo.Atk = Mathf.FloorToInt(factor.GetBaseAtk() + factor.GetAtkGrow() * (level - 1));
            vo.Def = Mathf.FloorToInt(factor.GetBaseDef() + factor.GetDefGrow() * (level - 1));
            vo.AtkRange = factor.AtkRange;
            vo.AtkSpeed = factor.AtkSpeed;
            vo.SputterRange = factor.Sputter;
            return vo;
        }
        // Reached only if the chosen factor field is null, i.e. InitModelCacheData has not run.
        return null;
    }
    /// <summary>
    /// 建筑修改
    /// </summary>
    /// <param name="type"></param>
    /// <param name="level"></param>
    public void UpdateBuildPro(DefenseBuildType type, int level)
    {
        List<BuildProxy> list = null;
        // Common selects every building whose type is not in NotCommonBuildTypes; a
        // DefenseBuildType with no case leaves the list null, and nothing is changed.
        switch (type)
        {
            case DefenseBuildType.Common:
                list = Model<BuildModel, BuildModelEventType>.Instance.GetBuildWithout(NotCommonBuildTypes);
                break;
            case DefenseBuildType.Wall:
                list = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.Wall);
                break;
            case DefenseBuildType.ArrowTower:
                list = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.ArrowTower);
                break;
            case DefenseBuildType.GunTower:
                list = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.GunTower);
                break;
            case DefenseBuildType.CannonTower:
                list = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.CannonTower);
                break;
        }
        if (list != null && list.Count > 0)
        {
            var factor = GetBuildFactor(type);
            if (factor != null)
            {
                // The three stats are computed once, since every building in the list shares the
                // same type and level.
                int hp = Mathf.FloorToInt(factor.GetBaseHp() + factor.GetHpGrow() * (level - 1));
                int atk = Mathf.FloorToInt(factor.GetBaseAtk() + factor.GetAtkGrow() * (level - 1));
                int def = Mathf.FloorToInt(factor.GetBaseDef() + factor.GetDefGrow() * (level - 1));
                for (int i = 0; i < list.Count; i++)
                {
                    var curProxy = list[i];
                    curProxy.Level = level;

                    var vo = curProxy.ProVo;
                    // Keeps the health fraction across the new maximum: 50 of 100 HP is 0.5, so
                    // with a new HpMax of 150 the building gets floor(150 * 0.5) = 75 HP.
                    float rate = (float)vo.Hp / vo.HpMax;
                    vo.HpMax = hp;
                    vo.Hp = Mathf.FloorToInt(vo.HpMax * rate);
                    vo.Atk = atk;
                    vo.Def = def;
                    // Listeners on each proxy are told to refresh their health display after the
                    // change.
                    curProxy.DispatchEvent(BuildUpdateType.HpRate);
                }
            }
        }
    }
    /// <summary>
    /// 获取建筑属性
    /// </summary>
    /// <param name="type"></param>
    /// <param name="proType"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public int GetBuildPro(DefenseBuildType type, DefenseBuildProType proType, int level)
    {
        // Hp, Atk and Def use the same base + growth * (level - 1) formula as GetBuildProVo.
        // Maintain and Repair costs come from BuildModel and ignore the building type. Any other
        // stat kind returns 0.
        BuildProFactor factor = null;
        switch (proType)
        {
            case DefenseBuildProType.Hp:
                factor = GetBuildFactor(type);
                return Mathf.FloorToInt(factor.GetBaseHp() + factor.GetHpGrow() * (level - 1));
            case DefenseBuildProType.Atk:
                factor = GetBuildFactor(type);
                return Mathf.FloorToInt(factor.GetBaseAtk() + factor.GetAtkGrow() * (level - 1));
            case DefenseBuildProType.Def:
                factor = GetBuildFactor(type);
                return Mathf.FloorToInt(factor.GetBaseDef() + factor.GetDefGrow() * (level - 1));
            case DefenseBuildProType.Maintain:
                return Model<BuildModel, BuildModelEventType>.Instance.GetMaintainCost(level);
            case DefenseBuildProType.Repair:
                return Model<BuildModel, BuildModelEventType>.Instance.GetRepairCost(level);
        }
        return 0;
    }
    /// <summary>
    /// 获取建筑属性因子
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public BuildProFactor GetBuildFactor(BuildType type)
    {
        switch (type)
        {
            case BuildType.Wall:
                return m_WallProFactor;
            case BuildType.ArrowTower:
                return m_ArrowTowerProFactor;
            case BuildType.GunTower:
                return m_GunTowerProFactor;
            case BuildType.CannonTower:
                return m_CannonTowerProFactor;
        }
        return m_BuildProFactor;
    }
    /// <summary>
    /// Same mapping as the BuildType overload; DefenseBuildType.Common and any other value fall
    /// through to the generic building factor.
    /// </summary>
    public BuildProFactor GetBuildFactor(DefenseBuildType type)
    {
        switch (type)
        {
            case DefenseBuildType.Wall:
                return m_WallProFactor;
            case DefenseBuildType.ArrowTower:
                return m_ArrowTowerProFactor;
            case DefenseBuildType.GunTower:
                return m_GunTowerProFactor;
            case DefenseBuildType.CannonTower:
                return m_CannonTowerProFactor;
        }
        return m_BuildProFactor;
    }

    #endregion

    #region 数据保存
    /// <summary>
    /// Nothing is saved: all state here is rebuilt from config and from the scene.
    /// </summary>
    public override void SaveCacheData()
    {

    }
    #endregion

    #region 缓存数据
    public override void ClearCacheData()
    {
        base.ClearCacheData();
    }
    #endregion
}
