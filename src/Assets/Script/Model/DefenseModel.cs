/*
 * Keeps a persisted level for each defense tech entry and handles paid upgrades of those levels.
 * InitModelCacheData must run first: it loads or creates the stored levels, adds any tech id
 * missing from the store at level 1, caches the level cap and builds the map from build types to
 * tech ids. AddLevel checks an upgrade against the cap and against the cost for the tech's type.
 * It then writes the new level, charges the cost, pushes the level to BattleModel and raises
 * Upgrade. GetLevel by BuildType goes through the build-type map, so lookups by building read the
 * same tech levels.
 */
using System.Collections.Generic;
using Defense;

public class DefenseModel : Model<DefenseModel, DefenseModelEventType>
{
    public override string ModelName => "DefenseModel";
    private DefenseModelVo m_ModelVo;
    /// <summary>
    /// Number of entries in the level config, used as the highest reachable level.
    /// </summary>
    private int m_MaxLevel;

    public override void InitModelCacheData()
    {
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<DefenseModelVo>(ModelName);
        if (m_ModelVo == null)
        {
            m_ModelVo = new DefenseModelVo();
        }

        // Seeding runs on every init, so tech entries added to the config after a save appear at
        // level 1 while saved levels are kept.
        foreach (var pair in DefenseTechConfigLO.Dictionary)
        {
            if (!m_ModelVo.LevelStore.ContainsKey(pair.Value.id))
            {
                m_ModelVo.LevelStore.Add(pair.Value.id, 1);
            }
        }

        m_MaxLevel = DefenseLevelConfigLO.Dictionary.Count;
        // Built only while null, and ClearCacheData does not reset it, so the mapping from the
        // first init lasts for the life of the instance. A BuildType not listed here falls back to
        // the Null entry, which points at the Common tech.
        if (m_BuildTypeRelation == null)
        {
            m_BuildTypeRelation = new Dictionary<BuildType, int>();
            m_BuildTypeRelation.Add(BuildType.Wall, GetIdFromDefenseType(DefenseBuildType.Wall));
            m_BuildTypeRelation.Add(BuildType.ArrowTower, GetIdFromDefenseType(DefenseBuildType.ArrowTower));
            m_BuildTypeRelation.Add(BuildType.GunTower, GetIdFromDefenseType(DefenseBuildType.GunTower));
            m_BuildTypeRelation.Add(BuildType.CannonTower, GetIdFromDefenseType(DefenseBuildType.CannonTower));
            m_BuildTypeRelation.Add(BuildType.Null, GetIdFromDefenseType(DefenseBuildType.Common));
        }
    }

    /// <summary>
    /// Linear scan that returns the first tech id whose Type matches. It returns 0 when none does,
    /// which GetLevel(BuildType) treats as no level.
    /// </summary>
    private int GetIdFromDefenseType(DefenseBuildType type)
    {
        foreach (var pair in DefenseTechConfigLO.Dictionary)
        {
            if (pair.Value.Type == type)
            {
                return pair.Key;
            }
        }

        return 0;
    }

    public void AddLevel(int id, int addLevel)
    {
        if (!m_ModelVo.LevelStore.ContainsKey(id))
        {
            return;
        }

        if (addLevel.Equals(0))
        {
            return;
        }

        // Example: current level 3, add 1, five level entries gives a final level of 4, which is
        // under the cap. The cost is then read from the entry for level 3, the level being left.
        int curLevel = m_ModelVo.LevelStore[id];
        int maxLevel = DefenseLevelConfigLO.Dictionary.Count;
        int finalLevel = curLevel + addLevel;
        if (finalLevel > maxLevel)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Defense_Pop_MaxLevel"));
            return;
        }

        var configLo = DefenseTechConfigLO.Get(id);
        RewardList upgradeCost = null;
        var levelLo = DefenseLevelConfigLO.Get(curLevel);
        bool costLess = true;
        // Each type reads its own cost column. A type with no case leaves upgradeCost null and is
        // reported to the player as lacking resources.
        switch (configLo.Type)
        {
            case DefenseBuildType.Common:
                upgradeCost = RewardModel.Instance.GetRewardList(levelLo.BuildUpgradeCost);
                if (!upgradeCost.CheckEnoughCost())
                {
                    costLess = false;
                }
                break;
            case DefenseBuildType.Wall:
                upgradeCost = RewardModel.Instance.GetRewardList(levelLo.WallUpgradeCost);
                if (!upgradeCost.CheckEnoughCost())
                {
                    costLess = false;
                }
                break;
            case DefenseBuildType.ArrowTower:
                upgradeCost = RewardModel.Instance.GetRewardList(levelLo.ArrowTowerUpgradeCost);
                if (!upgradeCost.CheckEnoughCost())
                {
                    costLess = false;
                }
                break;
            case DefenseBuildType.GunTower:
                upgradeCost = RewardModel.Instance.GetRewardList(levelLo.GunTowerUpgradeCost);
                if (!upgradeCost.CheckEnoughCost())
                {
                    costLess = false;
                }
                break;
            case DefenseBuildType.CannonTower:
                upgradeCost = RewardModel.Instance.GetRewardList(levelLo.CannonTowerUpgradeCost);
                if (!upgradeCost.CheckEnoughCost())
                {
                    costLess = false;
                }
                break;
        }

        if (upgradeCost == null || !costLess)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Defense_Pop_NotEnoughResUpgrade"));
            return;
        }

        // The level is written before the cost is taken. The gold part is logged as a negative
        // amount, then CostIn removes the whole list.
        m_ModelVo.LevelStore[id] = finalLevel;
        UserModel.Instance.AddOtherCostLog(-upgradeCost.GetAmount(RewardType.Gold));
        upgradeCost.CostIn(null, 1, true);
        BattleModel.Instance.UpdateBuildPro(configLo.Type, finalLevel);

        DispatchEvent(DefenseModelEventType.Upgrade, id);
    }

    /// <summary>
    /// Picks the same cost column as AddLevel, for display. The level argument is the level whose
    /// cost is wanted, and the method returns null for an unmatched type.
    /// </summary>
    public RewardList GetUpgradeCostInfo(int id, int level)
    {
        var configLo = DefenseTechConfigLO.Get(id);
        var levelLo = DefenseLevelConfigLO.Get(level);
        switch (configLo.Type)
        {
            case DefenseBuildType.Common:
                return RewardModel.Instance.GetRewardList(levelLo.BuildUpgradeCost);
            case DefenseBuildType.Wall:
                return RewardModel.Instance.GetRewardList(levelLo.WallUpgradeCost);
            case DefenseBuildType.ArrowTower:
                return RewardModel.Instance.GetRewardList(levelLo.ArrowTowerUpgradeCost);
            case DefenseBuildType.GunTower:
                return RewardModel.Instance.GetRewardList(levelLo.GunTowerUpgradeCost);
            case DefenseBuildType.CannonTower:
                return RewardModel.Instance.GetRewardList(levelLo.CannonTowerUpgradeCost);
        }

        return null;
    }

    /// <summary>
    /// Returns 0 for ids not in the store; seeded ids start at 1.
    /// </summary>
    public int GetLevel(int id)
    {
        if (m_ModelVo.LevelStore.ContainsKey(id))
        {
            return m_ModelVo.LevelStore[id];
        }

        return 0;
    }

    private Dictionary<BuildType, int> m_BuildTypeRelation;

    public int GetLevel(BuildType type)
    {
        int id = -1;
        if (m_BuildTypeRelation.ContainsKey(type))
        {
            id = m_BuildTypeRelation[type];
        }
        else
        {
            id = m_BuildTypeRelation[BuildType.Null];
        }

        // An id of 0 means no tech in the config matched the type.
        if (id > 0)
        {
            return m_ModelVo.LevelStore[id];
        }

        return 0;
    }

    public int GetMaxLevel()
    {
        return m_MaxLevel;
    }

    public bool IsUnlock(int id)
    {
        var configLo = DefenseTechConfigLO.Get(id);
        return BuildModel.Instance.IsUnlockBuild(configLo.UnlockBuild);
    }

    public override void SaveCacheData()
    {
        UserCacheMananger.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    /// <summary>
    /// Only the stored levels are dropped, so InitModelCacheData must run again before any level
    /// call.
    /// </summary>
    public override void ClearCacheData()
    {
        m_ModelVo = null;
        base.ClearCacheData();
    }
}

public class DefenseModelVo
{
    public Dictionary<int, int> LevelStore = new Dictionary<int, int>();
}
