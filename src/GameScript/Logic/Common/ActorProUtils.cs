/*
 * Static helpers for residents and enemies. They recompute derived stats from base values, level,
 * a shared factor table and equipment, pick animation actions from state, weapon or facing, and
 * build localized state and tooltip text. They also rank residents for battle or work and pick the
 * nearest reachable enemy. The stat refresh methods read an actor's BaseProVo and write into its
 * ProVo in place, so RefreshResidentPro must run after base abilities or equipment change and
 * before anything reads the results. Reward helpers map a reward and item to a popup type and wrap
 * both in RewardPopArgs. Resident lists come from the RiskerModel singleton and are reordered by
 * the check functions, not filtered by them.
 */
using DG.Tweening;
using Newtonsoft.Json.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActorProUtils
{
 

    public const string HealthBuffTag = "Health";
    public const string EnergyBuffTag = "Energy";
    public const string SatiationBuffTag = "Satiation";
    public const string RecreationBuffTag = "Recreation";


    /// <summary>
    /// Battle ranking checks, applied by SortResidentList in list order. The last check becomes the
    /// primary sort key, so residents with no battle task come first and, within each group, those
    /// with a home lead.
    /// </summary>
    static List<Func<RiskerVo, bool>> m_CheckValidToBattleFunc = new List<Func<RiskerVo, bool>>
    {
        IsResidentHasHome,
        IsResidentDoNotHasBattleTask
    };

    /// <summary>
    /// Worker ranking puts residents with a home ahead of those without one.
    /// </summary>
    static List<Func<RiskerVo, bool>> m_CheckValidWorkerFunc = new List<Func<RiskerVo, bool>>
    {
        IsResidentHasHome
    };

    /// <summary>
    /// Clamps value into [min, max] by raising it to min first, then capping it at max. If min
    /// exceeds max the result is max, e.g. FixValue(5, 10, 3) gives 3.
    /// </summary>
    public static int FixValue(int value, int min, int max)
    {
        value = Mathf.Max(value, min);
        value = Mathf.Min(value, max);
        return value;
    }

    /// <summary>
    /// Float overload with the same clamping order and the same result when min exceeds max.
    /// </summary>
    public static float FixValue(float value, float min, float max)
    {
        value = Mathf.Max(value, min);
        value = Mathf.Min(value, max);
        return value;
    }

    /// <summary>
    /// Tests an actor stat against a configured comparison, with fixValue added to the configured
    /// threshold. For Value 10, fixValue 5 and Expression "&gt;=", a stat of 15 passes and 14
    /// fails. A None type or a null Expression counts as met, and an operator outside the six
    /// handled ones leaves isOk false.
    /// </summary>
    public static bool CheckProCondition(IActor actor, ActorProType type, Actor.IdeaParserConfigLO parserLo, int fixValue)
    {
        if (type == ActorProType.None)
            return true;

        if (parserLo.Expression == null)
            return true;

        int actorPro = ActorProParserManager.Instance.GetPro(actor, type);
        int pro = parserLo.Value + fixValue;

        bool isOk = false;

        switch (parserLo.Expression)
        {
            // Equality compares the decimal strings of both ints, which match exactly when the
            // integers are equal; ToUpper changes nothing for digits.
            case "==": isOk = actorPro.ToString().ToUpper().Equals(pro.ToString().ToUpper()); break;
            case "!=": isOk = !actorPro.ToString().ToUpper().Equals(pro.ToString().ToUpper()); break;
            // Relational cases parse the int stat's string back to float and compare it with the
            // int threshold.
            case "<": isOk = float.Parse(actorPro.ToString()) < pro; break;
            case "<=": isOk = float.Parse(actorPro.ToString()) <= pro; break;
            case ">": isOk = float.Parse(actorPro.ToString()) > pro; break;
            case ">=": isOk = float.Parse(actorPro.ToString()) >= pro; break;
        }

        return isOk;
    }

    /// <summary>
    /// Returns null for a null or empty list, and the sole entry for a one-item list without
    /// drawing a random number.
    /// </summary>
    public static string GetRandomFeeling(List<string> list)
    {
        if (list == null || list.Count == 0)
            return null;

        if (list.Count == 1)
            return list[0];

        var index = RandomUtils.GetRandom(0, list.Count - 1);
        return list[index];
    }

    /// <summary>
    /// Maps a stat type to its localized label. HpMax shares the Hp label, and any unlisted type
    /// yields an empty string, which EquipUtils then prints before the colon.
    /// </summary>
    public static string GetTypeName(ActorProType type) 
    {
        switch (type) 
        {
            case ActorProType.Energy: return LaMgr.GetLa("Resident_Pro_Energy");
            case ActorProType.Health: return LaMgr.GetLa("Resident_Pro_Health");
            case ActorProType.Satiation: return LaMgr.GetLa("Resident_Pro_Satiation");
            case ActorProType.Recreation: return LaMgr.GetLa("Resident_Pro_Recreation");
            case ActorProType.Happiness: return LaMgr.GetLa("Resident_Pro_Happiness");
            case ActorProType.HpMax:
            case ActorProType.Hp: return LaMgr.GetLa("Resident_Pro_Hp");
            case ActorProType.Atk: return LaMgr.GetLa("Resident_Pro_Atk");
            case ActorProType.Def: return LaMgr.GetLa("Resident_Pro_Def");
            case ActorProType.MoveSpeed: return LaMgr.GetLa("Resident_Pro_MoveSpeed");
            case ActorProType.AtkSpeed: return LaMgr.GetLa("Resident_Pro_AtkSpeed");
            case ActorProType.AtkRange: return LaMgr.GetLa("Resident_Pro_AtkRange");
            case ActorProType.SputterRange: return LaMgr.GetLa("Resident_Pro_SputterRange");
            default: return "";
        }
    }


    /// <summary>
    /// Rebuilds all derived resident stats in ProVo. The four abilities are set first because every
    /// later formula subtracts the base ability from them, and that difference equals the bonus
    /// part stored in BaseProVo, so the Fix factors scale only bonuses. Each combat stat is base +
    /// factor*(BaseAbility-1) + (growBase + grow*(BaseAbility-1))*(level-1) + fix*bonus +
    /// equipment. At level 1 with base ability 1 and no bonus or equipment, HpMax is just BaseHp.
    /// </summary>
    public static void RefreshResidentPro(IActor actor)
    {
        UnitProVo baseProVo = actor.BaseProVo;
        UnitProVo proVo = actor.ProVo;

        // base value
        proVo.BattleAbility = baseProVo.BaseBattleAbility + baseProVo.BattleAbility;
        proVo.WorkAbility = baseProVo.BaseWorkAbility + baseProVo.WorkAbility;
        proVo.ExploreAbility = baseProVo.BaseExploreAbility + baseProVo.ExploreAbility;
        proVo.ResearchAbility = baseProVo.BaseResearchAbility + baseProVo.ResearchAbility;

        // calc value
        int level = actor.Level;
        // Current HP is kept as a fraction of the old max, so a max change scales it: Hp 50 of 100
        // becomes Hp 60 when HpMax rises to 120. A zero max is read as 1 to avoid dividing by
        // zero, and zero HP is read as 1, so with HpMax 100 and Hp 0 the new Hp is round(120*0.01)
        // = 1.
        int tempHpMax = proVo.HpMax != 0 ? proVo.HpMax : 1;
        float hpRate = (float)(proVo.Hp != 0 ? proVo.Hp : 1) / (float)tempHpMax;
        ActorProFactor factor = Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor;
        proVo.HpMax = Mathf.FloorToInt(

            factor.BaseHp +
            factor.BaseHpFatcor * (baseProVo.BaseBattleAbility - 1) +
            (factor.BaseHpGrowFatcor + factor.HpGrowFatcor * (baseProVo.BaseBattleAbility - 1)) * (level - 1) +
            factor.HpFixFatcor * (proVo.BattleAbility - baseProVo.BaseBattleAbility) +
            actor.GetUsingEquipFixPro(ActorProType.HpMax)

            );

        // Must come after the HpMax update, since hpRate was captured from the old values.
        proVo.Hp = Mathf.RoundToInt(proVo.HpMax * hpRate);

        proVo.Atk = Mathf.FloorToInt(

            factor.BaseAtk +
            factor.BaseAtkFatcor * (baseProVo.BaseBattleAbility - 1) +
           (factor.BaseAtkGrowFatcor + factor.AtkGrowFatcor * (baseProVo.BaseBattleAbility - 1)) * (level - 1) +
            factor.AtkFixFatcor * (proVo.BattleAbility - baseProVo.BaseBattleAbility) +
            actor.GetUsingEquipFixPro(ActorProType.Atk)

            );

        proVo.Def = Mathf.FloorToInt(

            factor.BaseDef +
            factor.BaseDefFatcor * (baseProVo.BaseBattleAbility - 1) +
            (factor.BaseDefGrowFatcor + factor.DefGrowFatcor * (baseProVo.BaseBattleAbility - 1)) * (level - 1) +
            factor.DefFixFatcor * (proVo.BattleAbility - baseProVo.BaseBattleAbility) +
            actor.GetUsingEquipFixPro(ActorProType.Def)

            );

        // Move speed adds a flat MoveSpeed term to the explore-based formula and takes no
        // equipment bonus. RefreshResidentMoveSpeed repeats this formula alone.
        proVo.MoveSpeed =

            factor.MoveSpeed +
            factor.ExploreSpeedBase +
            factor.ExploreSpeedFatcor * (baseProVo.BaseExploreAbility - 1) +
            (factor.ExploreSpeedBaseGrowFatcor + factor.ExploreSpeedGrowFatcor * (baseProVo.BaseExploreAbility - 1)) * (level - 1) +
            factor.ExploreSpeedFixFatcor * (proVo.ExploreAbility - baseProVo.BaseExploreAbility)


            ;

        proVo.WorkSpeed =
            factor.WorkSpeedBase +
            factor.WorkSpeedFatcor * (baseProVo.BaseWorkAbility - 1) +
            (factor.WorkSpeedBaseGrowFatcor + factor.WorkSpeedGrowFatcor * (baseProVo.BaseWorkAbility - 1)) * (level - 1) +
            factor.WorkSpeedFixFatcor * (proVo.WorkAbility - baseProVo.BaseWorkAbility)



            ;

        proVo.ResearchSpeed =
            factor.ResearchSpeedBase +
            factor.ResearchSpeedFatcor * (baseProVo.BaseResearchAbility - 1) +
            (factor.ResearchSpeedBaseGrowFatcor + factor.ResearchSpeedGrowFatcor * (baseProVo.BaseResearchAbility - 1)) * (level - 1) +
            factor.ResearchSpeedFixFatcor * (proVo.ResearchAbility - baseProVo.BaseResearchAbility)



            ;

        // Happiness is base, plus base times the nature rate floored, plus the buff bonus: base
        // 40, rate 0.25 and buff 5 give 40 + 10 + 5 = 55.
        actor.Happiness = baseProVo.Happiness + Mathf.FloorToInt(baseProVo.Happiness * actor.GetNatureFixProRate(ActorProType.Happiness)) + actor.GetBuffFixPro(ActorProType.Happiness);


        // An equipment range of 0 means none is granted, so the factor default applies. Sputter
        // range has no default and stays 0 without equipment.
        int tempAtkRange = actor.GetUsingEquipFixPro(ActorProType.AtkRange);
        proVo.AtkRange = tempAtkRange == 0 ? factor.AtkRange : tempAtkRange;
        proVo.SputterRange = actor.GetUsingEquipFixPro(ActorProType.SputterRange);
    }

    /// <summary>
    /// Recomputes only move speed with the RefreshResidentPro formula, reading the ExploreAbility
    /// already stored in ProVo, so that value must be current.
    /// </summary>
    public static void RefreshResidentMoveSpeed(IActor actor)
    {
        UnitProVo baseProVo = actor.BaseProVo;
        UnitProVo proVo = actor.ProVo;
        ActorProFactor factor = Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor;
        int level = actor.Level;

        proVo.MoveSpeed =

            factor.MoveSpeed +
            factor.ExploreSpeedBase +
            factor.ExploreSpeedFatcor * (baseProVo.BaseExploreAbility - 1) +
            (factor.ExploreSpeedBaseGrowFatcor + factor.ExploreSpeedGrowFatcor * (baseProVo.BaseExploreAbility - 1)) * (level - 1) +
            factor.ExploreSpeedFixFatcor * (proVo.ExploreAbility - baseProVo.BaseExploreAbility);
    }

    /// <summary>
    /// Recomputes only work speed with the same formula as RefreshResidentPro, using the
    /// WorkAbility already in ProVo.
    /// </summary>
    public static void RefreshResidentWorkSpeed(IActor actor)
    {
        UnitProVo baseProVo = actor.BaseProVo;
        UnitProVo proVo = actor.ProVo;
        ActorProFactor factor = Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor;
        int level = actor.Level;

        proVo.WorkSpeed =
                factor.WorkSpeedBase +
                factor.WorkSpeedFatcor * (baseProVo.BaseWorkAbility - 1) +
                (factor.WorkSpeedBaseGrowFatcor + factor.WorkSpeedGrowFatcor * (baseProVo.BaseWorkAbility - 1)) * (level - 1) +
                factor.WorkSpeedFixFatcor * (proVo.WorkAbility - baseProVo.BaseWorkAbility);
    }

    /// <summary>
    /// Recomputes only research speed with the same formula as RefreshResidentPro, using the
    /// ResearchAbility already in ProVo.
    /// </summary>
    public static void RefreshResidentResearchSpeed(IActor actor)
    {
        UnitProVo baseProVo = actor.BaseProVo;
        UnitProVo proVo = actor.ProVo;
        ActorProFactor factor = Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor;
        int level = actor.Level;

        proVo.ResearchSpeed =
            factor.ResearchSpeedBase +
            factor.ResearchSpeedFatcor * (baseProVo.BaseResearchAbility - 1) +
            (factor.ResearchSpeedBaseGrowFatcor + factor.ResearchSpeedGrowFatcor * (baseProVo.BaseResearchAbility - 1)) * (level - 1) +
            factor.ResearchSpeedFixFatcor * (proVo.ResearchAbility - baseProVo.BaseResearchAbility);



    }

    /// <summary>
    /// Recomputes only happiness with the RefreshResidentPro formula and stores it in ProVo.
    /// </summary>
    public static void RefreshResidentHappiness(IActor actor)
    {
        UnitProVo baseProVo = actor.BaseProVo;
        actor.ProVo.Happiness = baseProVo.Happiness + Mathf.FloorToInt(baseProVo.Happiness * actor.GetNatureFixProRate(ActorProType.Happiness)) + actor.GetBuffFixPro(ActorProType.Happiness);

    }

    /// <summary>
    /// Raises an enemy's battle stats by addLevel steps of its GrowProVo while keeping the HP
    /// fraction: HpMax 100, Hp 40, grow HpMax 10 and addLevel 2 give HpMax 120 and Hp 48. The rate
    /// is taken before HpMax changes and is clamped at 0, and the int cast truncates. Repeated
    /// calls stack, because each adds to the current values.
    /// </summary>
    public static void RefreshEnemyFinalBattlePro(ActorVo vo,int addLevel)
    {
        UnitProVo growProVo = vo.GrowProVo;
        UnitProVo proVo = vo.ProVo;
        float rate = UnityEngine.Mathf.Max(0, (float)proVo.Hp / proVo.HpMax);



        proVo.HpMax = proVo.HpMax + growProVo.HpMax * addLevel;
        proVo.Hp = (int)(proVo.HpMax * rate);
        proVo.Atk = proVo.Atk + growProVo.Atk * addLevel;
        proVo.Def = proVo.Def + growProVo.Def * addLevel;
    }

    /// <summary>
    /// Adds add to the stored nature modifier for type. A null store or a missing key yields add
    /// alone.
    /// </summary>
    private static float GetNatureFixValue(Dictionary<ActorProType, float> natureFixProStore, ActorProType type, int add)
    {
        if (natureFixProStore == null)
            return add;

        if (natureFixProStore.ContainsKey(type))
            return natureFixProStore[type] + add;

        return add;
    }

    /// <summary>
    /// Only the Fight state picks weapon-specific animations. Melee, gun and bomb weapons rename
    /// Idle and Attack; any other weapon, any other action and any non-fight state keep the action
    /// as passed.
    /// </summary>
    public static ActionType GetRiskerAction(ActionStateType state, ActionType action, ItemMinorType weaponType)
    {
        if (state == ActionStateType.Fight)
        {
            switch (weaponType)
            {
                case ItemMinorType.MeleeWeapon: return GetMeleeAction(action);
                case ItemMinorType.GunWeapon: return GetGunAction(action);
                case ItemMinorType.BombWeapon: return GetBombAction(action);
                default: return GetCommonAction(action);
            }
        }

        return GetCommonAction(action);
    }


    static ActionType GetGunAction(ActionType action)
    {
        switch (action)
        {
            case ActionType.Idle: return ActionType.GunIdle;
            case ActionType.Attack: return ActionType.GunAttack;
            default: return action;
        }

    }

    static ActionType GetBombAction(ActionType action)
    {
        switch (action)
        {
            case ActionType.Idle: return ActionType.BombIdle;
            case ActionType.Attack: return ActionType.BombAttack;
            default: return action;
        }
    }

    static ActionType GetMeleeAction(ActionType action)
    {
        switch (action)
        {
            case ActionType.Idle: return ActionType.MeleeIdle;
            case ActionType.Attack: return ActionType.MeleeAttack;
            default: return action;
        }
    }

    /// <summary>
    /// Identity mapping, used as the fallback for states and weapons without special animations.
    /// </summary>
    public static ActionType GetCommonAction(ActionType action)
    {
        return action;
    }

    /// <summary>
    /// Resolves every resident id through the model and ranks them for battle. No one is removed,
    /// so ineligible residents remain at the tail.
    /// </summary>
    public static List<RiskerVo> GetValidBattleActorList()
    {
        var actors = new List<RiskerVo>();
        List<long> resident = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();

        if (resident != null && resident.Count > 0)
        {
            for (int i = 0; i < resident.Count; i++)
            {
                RiskerVo vo = Model<RiskerModel, RiskerModelEvent>.Instance.GetRiskerVo(resident[i]);
                actors.Add(vo);
            }
        }

        return SortResidentList(actors, m_CheckValidToBattleFunc);
    }

    static bool IsResidentDoNotHasBattleTask(RiskerVo vo)
    {
        if (vo.BattleIndex <= 0)
        {
            return true;
        }

        return false;
    }

    static bool IsResidentHasHome(RiskerVo vo)
    {
        if (vo.Home > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Like the battle list, but it skips ids the model cannot resolve and ranks only by having a
    /// home.
    /// </summary>
    public static List<RiskerVo> GetValidWorkerList()
    {
        var actors = new List<RiskerVo>();
        List<long> resident = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();

        if (resident != null && resident.Count > 0)
        {
            for (int i = 0; i < resident.Count; i++)
            {
                RiskerVo vo = Model<RiskerModel, RiskerModelEvent>.Instance.GetRiskerVo(resident[i]);
                if (vo != null)
                {
                    actors.Add(vo);

                }
            }
        }

        return SortResidentList(actors, m_CheckValidWorkerFunc);
    }

    /// <summary>
    /// Runs one stable OrderBy per check, giving passing items key i and failing ones int.MaxValue.
    /// Each pass re-sorts the whole list stably, so the last check is the primary key and earlier
    /// ones break ties. With [home, no battle task], the order is: homed and idle, then homeless
    /// and idle, then homed with a battle task. A null funcs list returns the input unchanged.
    /// </summary>
    static List<RiskerVo> SortResidentList(List<RiskerVo> actors, List<Func<RiskerVo, bool>> funcs)
    {
        if (funcs == null)
            return actors;

        for (int i = 0; i < funcs.Count; i++)
        {
            Func<RiskerVo, bool> checkFunc = funcs[i];
            // ToList runs inside the loop, so each lambda is evaluated while i still holds that
            // pass's value rather than the final one.
            actors = actors
                .OrderBy(e => checkFunc(e) ? i : int.MaxValue)
                .ToList();
        }

        return actors;

    }

    /// <summary>
    /// Chooses a label by precedence: no home first, then the first assigned work's name, otherwise
    /// unassigned.
    /// </summary>
    public static string GetWorkerStateDesc(ResidentActor resident)
    {
        if (resident.Home <= 0)
            return LaMgr.GetLa("Behaviour_NoHome");

        if (resident.AssignWorks.Count > 0)
        {
            return resident.AssignWorks[0].Name;
        }

        return LaMgr.GetLa("Behaviour_Unassigned");
    }

    /// <summary>
    /// Precedence is no home, then a battle assignment (shown as exploring), then the first
    /// assigned work, then the idea state. Idea states not listed in the switch give an empty
    /// string.
    /// </summary>
    public static string GetToBattleResidentStateDesc(ResidentActor actor)
    {
        if (actor.Home <= 0)
        {
            return LaMgr.GetLa("Behaviour_NoHome");
        }

        if (actor.BattleIndex > 0)
        {
            return LaMgr.GetLa("Behaviour_Exploring");
        }

        if (actor.AssignWorks.Count > 0)
        {
            return actor.AssignWorks[0].Name;
        }

        switch (actor.IdeaStateType)
        {
            case IdeaStateType.Null:
            case IdeaStateType.Idle:
                return LaMgr.GetLa("Behaviour_Idle");
            case IdeaStateType.FallDown:
                return LaMgr.GetLa("Behaviour_FallDown");
                case IdeaStateType.BattleActor:
                return LaMgr.GetLa("Behaviour_Exploring");
        }

        return "";
    }

    /// <summary>
    /// Up-facing directions turn Idle and Walk into their Up variants and down-facing ones into
    /// Down variants. Other actions fall through the break to the unchanged action, as do other
    /// directions.
    /// </summary>
    public static ActionType GetVehicleAction(ActionType action, DirectionType dir)
    {
        switch (dir)
        {
            case DirectionType.RightUp:
            case DirectionType.LeftUp:
                    switch(action)
                {
                    case ActionType.Idle:return ActionType.UpIdle;
                    case ActionType.Walk: return ActionType.UpWalk;
                }
                break;

            case DirectionType.RightDown:
            case DirectionType.LeftDown:
                switch (action)
                {
                    case ActionType.Idle: return ActionType.DownIdle;
                    case ActionType.Walk: return ActionType.DownWalk;
                }
                break;
        }

        return action;
    }

    /// <summary>
    /// Joins the names of the given unit ids with split, e.g. three ids give "A,B,C" with the
    /// default. A null or empty list returns null rather than an empty string.
    /// </summary>
    public static String GetActorsName(List<long> actors, string split = ",")
    {
        if (actors != null && actors.Count > 0)
        {
            string actorsName = "";
            for (int i = 0, m = actors.Count; i < m; i++)
            {
                if (i > 0)
                {
                    actorsName += split;
                }

                IActor actor = MapManager.Instance.GetUnit<IActor>(actors[i]);
                actorsName += actor.Name;
            }

            return actorsName;
        }

        return null;
    }


    /// <summary>
    /// itemLo and value matter only for ActorItem rewards. Unlisted reward types give Null, which
    /// GetRewardPopArgs treats as no popup.
    /// </summary>
    public static RewardPopType GetPopRewardType(RewardType type, Items.ItemConfigLO itemLo = null, int value = 0)
    {
        switch (type) {
            case RewardType.ActorGold: return RewardPopType.ActorGold;
            case RewardType.Gold: return RewardPopType.Gold;
            case RewardType.ActorLevel: return RewardPopType.Level;
            case RewardType.Research: return RewardPopType.Research;
            case RewardType.ActorItem: return GetEquipRewardPopType(itemLo, value);
        }
        return RewardPopType.Null;
    }

    /// <summary>
    /// A positive value selects the Equip variant, and zero or negative the Break variant. A weapon
    /// with an unlisted minor type stays Null, any non-equipment item type becomes Cargo, and a
    /// null item gives Null.
    /// </summary>
    static RewardPopType GetEquipRewardPopType(Items.ItemConfigLO itemLo, int value)
    {
        var type = RewardPopType.Null;

        if (itemLo != null)
        {
            var eType = itemLo.Type;
            switch (eType)
            {
                case ItemType.Weapon:
                    if (value > 0)
                    {

                        switch (itemLo.MinorType)
                        {
                            case ItemMinorType.MeleeWeapon: type = RewardPopType.EquipMelee; break;
                            case ItemMinorType.GunWeapon: type = RewardPopType.EquipGun; break;
                            case ItemMinorType.BombWeapon: type = RewardPopType.EquipBomb; break;
                        }
                    }
                    else
                    {
                        switch (itemLo.MinorType)
                        {
                            case ItemMinorType.MeleeWeapon: type = RewardPopType.BreakMelee; break;
                            case ItemMinorType.GunWeapon: type = RewardPopType.BreakGun; break;
                            case ItemMinorType.BombWeapon: type = RewardPopType.BreakBomb; break;
                        }
                    }
                    break;
                case ItemType.Hat:
                    type = value > 0 ? RewardPopType.EquipHat : RewardPopType.BreakHat; break;
                case ItemType.Coat:
                    type = value > 0 ? RewardPopType.EquipCoat : RewardPopType.BreakCoat; break;
                case ItemType.Glove:
                    type = value > 0 ? RewardPopType.EquipGlove : RewardPopType.BreakGlove; break;
                case ItemType.Shoe:
                    type = value > 0 ? RewardPopType.EquipShoe : RewardPopType.BreakShoe; break;
                case ItemType.Necklace:
                    type = value > 0 ? RewardPopType.EquipNecklace : RewardPopType.BreakNecklace; break;
                case ItemType.Ring:
                    type = value > 0 ? RewardPopType.EquipRing : RewardPopType.BreakRing; break;
                default:
                    type = RewardPopType.Cargo; break;

            }

            return type;
        }

        return type;
    }

    /// <summary>
    /// Returns null when no popup type applies or value is zero, so a zero reward produces no popup
    /// even for a mapped type.
    /// </summary>
    public static RewardPopArgs GetRewardPopArgs(string id, RewardType type, int value, Items.ItemConfigLO itemLo, bool isCrit)
    {

        RewardPopType popType = GetPopRewardType(type, itemLo, value);
        if (popType != RewardPopType.Null && value != 0)
        {
            RewardPopArgs args = new RewardPopArgs();
            args.Value = value;
            args.Id = id;
            args.Type = popType;
            args.Value = value;
            args.ItemLo = itemLo;
            args.IsCrit = isCrit;

            return args;
        }

        return null;
    }

	/// <summary>
	/// Returns the description from the unit's buff parser for tag, or null when the unit or the
	/// parser is absent.
	/// </summary>
	public static string GetProTips(long id, string tag)
	{
		var unit = MapManager.Instance.GetUnit<IActor>(id);
		if (unit != null)
		{
			var parser = unit.GetBuffParser(tag);
			if (parser != null)
			{
				return parser.GetDesc(true);
			}
		}
		return null;
	}

	/// <summary>
	/// Joins all happiness buff descriptions with newlines, or returns null when the unit is absent
	/// or has none.
	/// </summary>
	public static string GetHappinessTips(long id)
	{
		var unit = MapManager.Instance.GetUnit<IActor>(id);
		if (unit != null)
		{
			var descs = unit.GetBuffDesc(ActorProType.Happiness,true);
			if (descs != null && descs.Count > 0)
			{
				return string.Join("\n",descs);
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the nearest enemy of the given unit type that is alive and reachable by path from the
	/// sponsor. The first gate counts enemies of every type; only then are targets filtered by
	/// type. Straight-line distances are written into each target's PathDistance, overwriting that
	/// field, and candidates are tried closest first. Returns null when none qualifies.
	/// </summary>
	public static IUnit GetValidViewRangeEnemy(IUnit sponsor, UnitType type = UnitType.All) {

        if (sponsor.ViewRangeHandler.GetEnemyCount(UnitType.All) > 0)
        {
            var enemy = sponsor.ViewRangeHandler.GetTargets(ForceType.Enemy, type);
            if (enemy != null && enemy.Count > 0)
            {
                
                for (int i = 0; i < enemy.Count; i++)
                {
                    var one = enemy[i];
                    one.PathDistance =
                        VectorUtils.Distance(sponsor.Position, one.Position);

                }

                enemy.Sort(SortUnitDistance);

                for(int j = 0; j < enemy.Count; j++)
                {
                    var target = enemy[j];
                    if (!target.IsDead)
                    {
                        // Each candidate costs one FindPath call; a null path skips to the
                        // next-closest target.
                        List<Vector3> pathInfo = MapManager.Instance.FindPath(sponsor.Position, target.Position, true, true, true);
                        if (pathInfo != null)
                        {
                            return target;
                        }
                    }
                }

            }
        }

        return null;
    }

    /// <summary>
    /// Ascending comparer on PathDistance, so the closest unit sorts first. List.Sort is unstable,
    /// so units at equal distance keep no guaranteed order.
    /// </summary>
    public static int SortUnitDistance(IUnit a, IUnit b)
    {
        if (a.PathDistance < b.PathDistance)
        {
            return -1;
        }
        else if (a.PathDistance > b.PathDistance) {

            return 1;
        }
        else{

            return 0;
        }
    }
}
