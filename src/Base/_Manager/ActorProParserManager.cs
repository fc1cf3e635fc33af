//======================================================
// 用途:属性解析类管理
//======================================================

using System;
using System.Collections.Generic;

/// <summary>
/// 属性解析类管理
/// </summary>
public class ActorProParserManager : Singleton<ActorProParserManager>
{
    /// <summary>
    /// Set at the end of Init; without it a second Init would call Dictionary.Add again on the buff
    /// event store, and Add throws on a duplicate key.
    /// </summary>
    private bool m_IsInit = false;

    /// <summary>
    /// 解析类集合
    /// </summary>
    private Dictionary<ActorProType, IActorProParser> m_ProParserStore = new Dictionary<ActorProType, IActorProParser>();

    /// <summary>
    /// 属性事件类集合
    /// </summary>
    private Dictionary<BuffEventParserType, Type> m_BuffEventParserStore = new Dictionary<BuffEventParserType, Type>();

    /// <summary>
    /// Construction calls Init, so both stores are filled before GetPro or GetBuffEventParser can
    /// be used on this instance.
    /// </summary>
    public ActorProParserManager()
    {
        Init();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        if (m_IsInit) return;

        // 资产类
        Register(ActorProType.Home, new HomeProParser());
        Register(ActorProType.PopFeeling, new PopFeelingProParser());
        Register(ActorProType.Level, new LevelProParser());
        Register(ActorProType.Exp, new ExpProParser());

        // These six parsers pass the actor's stored value straight through instead of computing a
        // 0/1 flag.
        Register(ActorProType.Energy, new EnergyProParser());
        Register(ActorProType.Health, new HealthProParser());
        Register(ActorProType.Satiation, new SatiationProParser());
        Register(ActorProType.Recreation, new RecreationProParser());
        Register(ActorProType.Happiness, new HappinessProParser());
        Register(ActorProType.Gold, new GoldProParser());

        // 战斗行为类
        Register(ActorProType.IdleTime, new IdleTimeProParser());
        // Returns the raw battle index; other parsers here treat zero or below as not being in a
        // battle.
        Register(ActorProType.BattleIndex, new BattleIndexProParser());

        // Both of these count only UnitType.Monster targets, while the range parsers in the
        // building section below count buildings and residents.
        Register(ActorProType.AttackRangeEnemyAmount, new AttackRangeAmountProParser());
        Register(ActorProType.ViewRangeEnemyAmount, new ViewRangeAmountProParser());

        Register(ActorProType.BattleEventAmount, new BattleEventAmountProParser());

        // 装备行为类
        Register(ActorProType.IsUpgradeWeapon, new IsUpgradeEquipProParser(ItemType.Weapon));
        // One IsUpgradeEquipProParser instance per slot; each keeps its own ItemType, so one class
        // answers seven different keys.
        Register(ActorProType.IsUpgradeHat, new IsUpgradeEquipProParser(ItemType.Hat));
        Register(ActorProType.IsUpgradeCoat, new IsUpgradeEquipProParser(ItemType.Coat));
        Register(ActorProType.IsUpgradeGlove, new IsUpgradeEquipProParser(ItemType.Glove));
        Register(ActorProType.IsUpgradeShoe, new IsUpgradeEquipProParser(ItemType.Shoe));
        Register(ActorProType.IsUpgradeNecklace, new IsUpgradeEquipProParser(ItemType.Necklace));
        Register(ActorProType.IsUpgradeRing, new IsUpgradeEquipProParser(ItemType.Ring));

        // 工作行为类
        Register(ActorProType.ProduceJobAmount, new ProduceJobAmountProParser());
        // Despite the key name, this parser returns a 0/1 flag rather than a count.
        Register(ActorProType.AidJobAmount, new AidJobAmountProParser());

        // 游客行为类
        Register(ActorProType.AtHome, new AtHomeProParser());
        // The VisitorBus parsers cast to VisitorBusActor and compare the bus's LeaveActors with
        // its hotel's visitor group.
        Register(ActorProType.VisitorBusToHotel, new VisitorBusToHotelProParser());
        Register(ActorProType.VisitorBusLeaveHotel, new VisitorBusLeaveHotelProParser());
        Register(ActorProType.VisitorBusLeaveTown, new VisitorBusLeaveTownProParser());

        // These parsers cast to VisitorActor and read shopping count, home and group state.
        Register(ActorProType.VisitorArriveHotel, new VisitorArriveHotelProParser());
        Register(ActorProType.VisitorShoppingEnough, new VisitorShoppingEnoughProParser());
        Register(ActorProType.VisitorShoppingValid, new VisitorShoppingValidProParser());
        Register(ActorProType.VisitorShoppingComplete, new VisitorShoppingCompleteProParser());
        Register(ActorProType.VisitorReadyToLeave, new VisitorReadyToLeaveProParser());
        Register(ActorProType.VisitorWaitBus, new VisitorWaitBusProParser());

        // 建筑行为类
        Register(ActorProType.ViewRangeDefenseBuildAmount, new ViewRangeDefenseBuildAmountProParser());
        Register(ActorProType.ViewRangeCommonBuildAmount, new ViewRangeCommonBuildAmountProParser());
        Register(ActorProType.ViewRangeCenterBuildAmount, new ViewRangeCenterBuildAmountProParser());
        Register(ActorProType.ViewRangeResidentAmount, new ViewRangeResidentAmountProParser());
        Register(ActorProType.AttackRangeDefenseBuildAmount, new AttackRangeDefenseBuildAmountProParser());
        Register(ActorProType.AttackRangeCommonBuildAmount, new AttackRangeCommonBuildAmountProParser());
        Register(ActorProType.AttackRangeCenterBuildAmount, new AttackRangeCenterBuildAmountProParser());
        Register(ActorProType.AttackRangeResidentAmount, new AttackRangeResidentAmountProParser());
        // HasCenterBuild ignores the actor and RepairBuild always answers 1, so both give the same
        // result for every actor.
        Register(ActorProType.HasCenterBuild, new HasCenterBuildProParser());
        Register(ActorProType.CaveSpawnInBornPosition, new CaveSpawnInBornPositionProParser());
        Register(ActorProType.RepairBuild, new RepairBuildProParser());

        // buff 事件类
        m_BuffEventParserStore.Add(BuffEventParserType.Energy, typeof(EnergyBuffEventParser));
        // Only Type objects are stored here; an object is requested from SystemManager each time
        // GetBuffEventParser is called.
        m_BuffEventParserStore.Add(BuffEventParserType.Health, typeof(HealthBuffEventParser));
        m_BuffEventParserStore.Add(BuffEventParserType.Satiation, typeof(SatiationBuffEventParser));
        m_BuffEventParserStore.Add(BuffEventParserType.Recreation, typeof(RecreationBuffEventParser));
        m_BuffEventParserStore.Add(BuffEventParserType.Happiness, typeof(HappinessBuffEventParser));
        m_BuffEventParserStore.Add(BuffEventParserType.AnyFriendDie, typeof(AnyFriendDieBuffEventParser));
        

        // Set last, so the flag is only true once every registration above has run.
        m_IsInit = true;
    }

    /// <summary>
    /// 注册解析器
    /// </summary>
    /// <param name="type"></param>
    /// <param name="parser"></param>
    private void Register(ActorProType type, IActorProParser parser)
    {
        // Duplicate keys are ignored: the first parser registered for a type is kept and later
        // ones are dropped without error.
        if (m_ProParserStore.ContainsKey(type)) return;
        m_ProParserStore.Add(type, parser);
    }

    /// <summary>
    /// 获取属性
    /// </summary>
    /// <param name="actor"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetPro(IActor actor, ActorProType type)
    {
        // Unregistered types log an error and yield 0, which callers cannot tell apart from a real
        // zero value.
        if (m_ProParserStore.ContainsKey(type))
        {
            return m_ProParserStore[type].GetValue(actor);
        }
        else
        {
            Singleton<LogMgr>.Instance.LogError("无法获取指定的属性:", type.ToString());
            return 0;
        }
    }

    /// <summary>
    /// 获取属性事件类
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public IBuffEventParser GetBuffEventParser(BuffEventParserType type)
    {
        if (m_BuffEventParserStore.ContainsKey(type))
        {
            Type clazz = m_BuffEventParserStore[type];
            // The stored Type is handed to SystemManager.GetInstance; the 'as' cast yields null
            // rather than throwing if the object is not an IBuffEventParser.
            return Singleton<SystemManager>.Instance.GetInstance(clazz) as IBuffEventParser;
        }
        // Unknown types return null, so callers must check before using the parser.
        return null;
    }
}
