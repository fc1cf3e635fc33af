/*
 * Central registry that maps each behaviour type to the concrete parser class that carries it out.
 * The constructor fills a dictionary once. GetParser turns a requested type into an instance
 * fetched from the pool manager by that class. The instance returned has no actor or data until it
 * is initialised. Unknown types are logged and return null, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 行为管理器
/// </summary>
public class BehaviourManager : Singleton<BehaviourManager>
{

    /// <summary>
    /// Maps each behaviour type to a parser class rather than an instance, so one entry serves any
    /// number of actors.
    /// </summary>
    private Dictionary<BehaviourType, Type> m_ParserStore = new Dictionary<BehaviourType, Type>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated key, so registering the same behaviour
    /// type twice makes construction of this singleton fail. Adding a new behaviour takes one more
    /// line here with a unique key.
    /// </summary>
    public BehaviourManager()
    {
        // Key names need not match class names. InitUpgradeEquip maps to
        // InitBuyEquipBehaviourParser, BuyEquip to BuyBetterEquipBehaviourParser,
        // InitProduceJobInfo to InitWorkInfoBehaviourParser and AttackEnemy to
        // AttackBehaviourParser. Always find the class from this table rather than from the key.
        m_ParserStore.Add(BehaviourType.MoveToBuild, typeof(MoveToBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.EntryBuild, typeof(EntryBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.ExitBuild, typeof(ExitBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitUpgradeEquip, typeof(InitBuyEquipBehaviourParser));
        m_ParserStore.Add(BehaviourType.BuyEquip, typeof(BuyBetterEquipBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitBuyUseItem, typeof(InitBuyUseItemBehaviourParser));
        m_ParserStore.Add(BehaviourType.BuyAndUseItem, typeof(BuyAndUseItemBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitGoHomeInfo, typeof(InitGoHomeInfoBehaviourParser));
        m_ParserStore.Add(BehaviourType.TakeRest, typeof(TakeRestBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitProduceJobInfo, typeof(InitWorkInfoBehaviourParser));
        m_ParserStore.Add(BehaviourType.MoveToMaterialBuild, typeof(MoveToMaterialBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.EntryMaterialBuild, typeof(EntryMaterialBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.TakeMaterial, typeof(TakeMaterialBehaviourParser));
        m_ParserStore.Add(BehaviourType.ExitMaterialBuild, typeof(ExitMaterialBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.Produce, typeof(ProduceBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitAidInfo, typeof(InitAidInfoBehaviourParser));
        m_ParserStore.Add(BehaviourType.MoveToActor, typeof(MoveToActorBehaviourParser));
        m_ParserStore.Add(BehaviourType.CarryActor, typeof(CarryActorBehaviourParser));
        m_ParserStore.Add(BehaviourType.ThrowActorToBuild, typeof(ThrowActorToBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.RestAtHome, typeof(RestAtHomeBehaviourParser));
        m_ParserStore.Add(BehaviourType.PopFeeling, typeof(PopFeelingBehaviourParser));
        m_ParserStore.Add(BehaviourType.Stroll, typeof(StrollBehaviourParser));
        m_ParserStore.Add(BehaviourType.Wait, typeof(WaitBehaviourParser));
        m_ParserStore.Add(BehaviourType.WaitFew, typeof(WaitFewBehaviourParser));
        m_ParserStore.Add(BehaviourType.Wait1S, typeof(WaitOneSecondBehaviourParser));
        m_ParserStore.Add(BehaviourType.Faint, typeof(FaintBehaviourParser));
        m_ParserStore.Add(BehaviourType.ToIdleActionState, typeof(ToIdleActionStateBehaviourParser));
        m_ParserStore.Add(BehaviourType.ToFightActionState, typeof(ToFightActionStateBehaviourParser));
        m_ParserStore.Add(BehaviourType.ChangeToIdleState, typeof(ChangeToIdleStateBehaviourParser));
        m_ParserStore.Add(BehaviourType.AttackEnemy, typeof(AttackBehaviourParser));
        m_ParserStore.Add(BehaviourType.MoveToViewRangeEnemy, typeof(MoveToViewRangeEnemyBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitGotoBattle, typeof(InitGoBattleBehaviourParser));
        m_ParserStore.Add(BehaviourType.WaitTeammate, typeof(WaitTeammateBehaviourParser));
        m_ParserStore.Add(BehaviourType.TeamGo, typeof(TeamGoBehaviourParser));
        m_ParserStore.Add(BehaviourType.MoveToBattleEntryPosition, typeof(MoveToBattleEntryPositionBehaviourParser));
        m_ParserStore.Add(BehaviourType.EntryBattle, typeof(EntryBattleBehaviourParser));
        m_ParserStore.Add(BehaviourType.BattleGoForward, typeof(BattleGoForwardBehaviourParser));
        m_ParserStore.Add(BehaviourType.MoveToBattleRangeEnemy, typeof(MoveToBattleRangeEnemyBehaviourParser));
        // MoveToPosition is served by MoveToIsoPositionBehaviourParser.
        m_ParserStore.Add(BehaviourType.MoveToPosition, typeof(MoveToIsoPositionBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitVisitorBusToHotelInfo, typeof(InitVisitorBusToHotelInfoBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitVisitorBusLeaveTownInfo, typeof(InitVisitorBusLeaveTownInfoBehaviourParser));
        m_ParserStore.Add(BehaviourType.BusUnloadVisitors, typeof(UnloadVisitorsBehaviourParser));
        m_ParserStore.Add(BehaviourType.BusVisitorComplete, typeof(VisitorBusCompleteBehaviourParser));
        m_ParserStore.Add(BehaviourType.InitVisitorShoppingInfo, typeof(InitVisitorShoppingInfoBehaviourParser));
        m_ParserStore.Add(BehaviourType.SetShoppingEnough, typeof(SetShoppingEnoughBehaviourParser));
        m_ParserStore.Add(BehaviourType.VisitorShopping, typeof(VisitorShoppingBehaviourParser));
        m_ParserStore.Add(BehaviourType.VisitorRestAtHotel, typeof(VisitorRestAtHotelBehaviourParser));
        m_ParserStore.Add(BehaviourType.VisitorEntryBus, typeof(VisitorEntryLeaveBusBehaviourParser));

        m_ParserStore.Add(BehaviourType.WildEnemyMoveToViewRangeDefenseBuild, typeof(WildEnemyMoveToViewRangeDefenseBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.WildEnemyMoveToViewRangeCommonBuild, typeof(WildEnemyMoveToViewRangeCommonBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.WildEnemyMoveToViewRangeCenterBuild, typeof(WildEnemyMoveToViewRangeCenterBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.WildEnemyMoveToViewRangeResident, typeof(WildEnemyMoveToViewRangeResidentBehaviourParser));

        m_ParserStore.Add(BehaviourType.WildEnemyAttackRangeDefenseBuild, typeof(WildEnemyAttackRangeDefenseBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.WildEnemyAttackRangeCommonBuild, typeof(WildEnemyAttackRangeCommonBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.WildEnemyAttackRangeCenterBuild, typeof(WildEnemyAttackRangeCenterBuildBehaviourParser));
        m_ParserStore.Add(BehaviourType.WildEnemyAttackRangeResident, typeof(WildEnemyAttackRangeResidentBehaviourParser));

        // WildEnemyMoveToCenterBuild maps to WildEnemyMoveToBehaviourParser.
        // CaveSpawnEnemyBornThenMoveValid moves a newly spawned cave enemy off the tile of its
        // entry building.
        m_ParserStore.Add(BehaviourType.WildEnemyMoveToCenterBuild, typeof(WildEnemyMoveToBehaviourParser));
        m_ParserStore.Add(BehaviourType.CaveSpawnEnemyBornThenMoveValid, typeof(CaveSpawnEnemyBornThenMoveValidBehaviourParser));

        m_ParserStore.Add(BehaviourType.InitRepairBuildInfo, typeof(InitRepairBuildInfoBehaviourParser));
        m_ParserStore.Add(BehaviourType.RepairBuild, typeof(RepairBuildBehaviourParser));
    }

    /// <summary>
    /// Returns a pooled instance of the class registered for the type, or logs an error and returns
    /// null when the type has no entry.
    /// </summary>
    public IBehaviourParser GetParser(BehaviourType type)
    {
        // This guard keeps the indexer from throwing KeyNotFoundException for an unregistered
        // type.
        if (m_ParserStore.ContainsKey(type))
        {
            Type parserType = m_ParserStore[type];
            // PoolManager.Impl is asked for an object of the registered class. The as cast gives
            // null rather than throwing when that object does not implement IBehaviourParser, so a
            // null result can come from either branch.
            return Singleton<PoolManager>.Instance.Impl(parserType) as IBehaviourParser;
        }
        else
        {
            // Any type left out of the constructor's table ends here.
            Singleton<LogMgr>.Instance.LogError("找不到对应的行为解析器：", type);
            return null;
        }
    }
}
