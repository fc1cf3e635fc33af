/*
 * Grants or takes an actor's experience as a reward and turns surplus experience into levels.
 * WriteIn adds the actor's nature rate and the player's resident exp buff to the factor, rounds
 * up, then walks the level table, raising four abilities once for each level gained. Costs use the
 * floored amount, with no FixFactor or buffs.
 */
using UnityEngine;

/// <summary>角色经验奖励对象解析。</summary>
public class ActorExpRewardParser : BaseRewardParser
{
    public override RewardTargetType TargetType
    {
        get
        {
            return RewardTargetType.Risker;
        }
    }

    public override int GetResultAmount(float factor = 1f)
    {
        // The preview includes the player buff but not the actor's nature rate, which only WriteIn
        // adds.
        return Mathf.CeilToInt(m_Amount * (factor + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentExp)) * FixFactor );
    }

    public override bool CheckEnoughCost(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        return actor != null && actor.Exp >= Mathf.FloorToInt(m_Amount * factor);
    }

    public override bool WriteIn(long id, float factor = 1f, bool isCrit = false)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null)
        {
            int realLevel = actor.Level;
            // At max level the reward is dropped entirely and no popup appears.
            if (realLevel >= Model<RiskerModel, RiskerModelEvent>.Instance.ActorMaxLevel)
            {
                //当前是满级
                return true;
            }

            Actor.ActorLevelConfigLO config = Actor.ActorLevelConfigLO.Get(realLevel);
            int exchangeAmount = Mathf.CeilToInt(m_Amount * (factor + actor.GetNatureFixRewardRate(Type) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentExp)) * FixFactor);//修改角色经验加成
            int realExp = actor.Exp + exchangeAmount;

            //计算升级后应当持有的的等级
            while (realExp >= config.Exp)
            {
                realExp -= config.Exp;
                realLevel++;
                if (realLevel >= Model<RiskerModel, RiskerModelEvent>.Instance.ActorMaxLevel)   //当前满级
                {
                    break;
                }
                config = Actor.ActorLevelConfigLO.Get(realLevel);
            }

            //升级角色属性
            int targetLevel = realLevel - actor.Level;
            // Runs once per level gained, adding GetLevelUpAbility of each base ability to the
            // current ability.
            for (; targetLevel > 0; targetLevel--)
            {
                //属性升级
                actor.BaseProVo.BattleAbility += Model<RiskerModel, RiskerModelEvent>.Instance.GetLevelUpAbility(actor.BaseProVo.BaseBattleAbility);
                actor.BaseProVo.WorkAbility += Model<RiskerModel, RiskerModelEvent>.Instance.GetLevelUpAbility(actor.BaseProVo.BaseWorkAbility);
                actor.BaseProVo.ExploreAbility += Model<RiskerModel, RiskerModelEvent>.Instance.GetLevelUpAbility(actor.BaseProVo.BaseExploreAbility);
                actor.BaseProVo.ResearchAbility += Model<RiskerModel, RiskerModelEvent>.Instance.GetLevelUpAbility(actor.BaseProVo.BaseResearchAbility);
            }

            //加经验和等级
            if (actor.Level != realLevel)
            {
                actor.Level = realLevel;
                // The level-up popup carries the exp gained, not the number of levels.
                RewardPopArgs levelPopArgs = ActorProUtils.GetRewardPopArgs(actor.Id.ToString(), RewardType.ActorLevel, exchangeAmount, null, isCrit);
                if (levelPopArgs != null)
                {
                    //提示升级
                    actor.PopReward(levelPopArgs);
                }
            }

            actor.Exp = realExp;
            RewardPopArgs popArgs = ActorProUtils.GetRewardPopArgs(actor.Id.ToString(), Type, exchangeAmount, null, isCrit);
            if (popArgs != null)
            {
                actor.PopReward(popArgs);
            }
        }

        return true;
    }

    public override bool CostIn(long id, float factor = 1f)
    {
        IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (actor != null) { actor.Exp -= Mathf.FloorToInt(m_Amount * factor); }

        return true;
    }
}
