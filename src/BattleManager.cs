/*
 * Keeps every running battle as a pooled parser keyed by an integer battle index, with the
 * caller's result callback stored under the same index. CreateBattle picks a parser by battle
 * type, registers it, subscribes to its Finished event and starts it. Per-actor calls reach the
 * right parser through the actor's BattleIndex, or by scanning all parsers. When a parser reports
 * Finished, BattleCompleteHandler drops both entries, invokes the callback and returns the parser
 * to the pool. DoAttack resolves one hit: the value, mutual relations, equipment wear, a floating
 * number and the HP change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Actor;

public class BattleManager : Singleton<BattleManager>
{
    /// <summary>
    /// Running parsers by battle index; entries are added only in CreateBattle and removed only by
    /// BattleCompleteHandler or Destroy.
    /// </summary>
    private Dictionary<int, IBattleParser> m_ParserStore = new Dictionary<int, IBattleParser>();

    /// <summary>
    /// Result callback and its extra arguments per battle index, kept in step with m_ParserStore.
    /// </summary>
    private Dictionary<int, BattleCallbackVo> m_CallbackStore = new Dictionary<int, BattleCallbackVo>();

    /// <summary>
    /// Floating-number effects still playing, tracked so Destroy can recover unfinished ones and
    /// completion only recovers values still listed.
    /// </summary>
    private List<BattleMathValue> m_MathValues = new List<BattleMathValue>();

    /// <summary>
    /// One hidden template GameObject per bullet type, created on first request and cloned for
    /// every bullet after that.
    /// </summary>
    private Dictionary<BulletType, GameObject> m_BulletCaches = new Dictionary<BulletType, GameObject>();

    /// <summary>
    /// An Index of zero or below is replaced by the smallest free index. A supplied positive index
    /// must not already be in use, because Dictionary.Add throws on a duplicate key. The returned
    /// index is the key for all later per-battle calls.
    /// </summary>
    public int CreateBattle(BattleConfigVo configVo, Action<BattleResultType, object[]> callback, params object[] args)
    {
        if (configVo.Index <= 0)
        {
            configVo.Index = GetBattleIndex();
        }

        var parser = GetParser(configVo.Type);
        
        m_ParserStore.Add(configVo.Index, parser);

        BattleCallbackVo vo = new BattleCallbackVo();
        vo.Callback = callback;
        vo.Args = args;
        m_CallbackStore.Add(configVo.Index, vo);

        // The Finished listener is attached before Init so completion is routed to
        // BattleCompleteHandler from the moment the parser starts.
        parser.AddEventListener(BattleEventType.Finished, BattleCompleteHandler);
        parser.Init(configVo, Model<BattleModel, BaseModelEvent>.Instance.RootTransform);
        return configVo.Index;
    }

    /// <summary>
    /// Scans every parser and hands the actor to the first one that lists it as a fighter but does
    /// not yet have it fighting; no further parsers are checked after a match.
    /// </summary>
    public void ActorEntryBattle(long id)
    {
        foreach (var pair in m_ParserStore)
        {
            if (pair.Value.HasFighter(id))
            {
                if (!pair.Value.IsFighting(id))
                {
                    pair.Value.ActorEntry(id);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Unlike entry, exit is routed through the actor's own BattleIndex, and acts only when that
    /// parser both knows the actor and has it fighting.
    /// </summary>
    public void ActorExitBattle(long id, bool isDead)
    {
        var unit = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        var parser = GetParser(unit.BattleIndex);
        if (parser != null && parser.HasFighter(id) && parser.IsFighting(id))
        {
            parser.ActorExit(id, isDead);
        }
    }

    /// <summary>
    /// Only asks the parser to cancel; the parser and callback stay stored until a Finished event
    /// reaches BattleCompleteHandler. Unknown indices are ignored.
    /// </summary>
    public void Repatriate(int index)
    {
        if (m_ParserStore.ContainsKey(index))
        {
            m_ParserStore[index].BattleCancel();
        }
    }

    public void ActorRallyDone(long id)
    {
        var unit = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        if (unit != null)
        {
            var parser = GetParser(unit.BattleIndex);
            if (parser != null)
            {
                parser.ActorRallyDone(id);
            }   
        }
    }

    /// <summary>
    /// An index with no running parser answers false.
    /// </summary>
    public bool IsRallyDone(int index)
    {
        var parser = GetParser(index);
        return parser != null && parser.IsRallyDone();
    }

    /// <summary>
    /// Looks the actor up on the map and answers false when its BattleIndex has no running parser.
    /// </summary>
    public bool IsInBattle(long id)
    {
        var unit = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        var parser = GetParser(unit.BattleIndex);
        return parser != null && parser.IsFighting(id);
    }

    /// <summary>
    /// Focus is cleared on every parser first, so only the parser stored under stageId ends up
    /// focused; the battle camera is switched on even when no key matches.
    /// </summary>
    public void SetFocusToStage(int stageId)
    {
        ClearStageFocus();
        foreach (var pair in m_ParserStore)
        {
            if (pair.Key == stageId)
            {
                pair.Value.IsFocus = true;
            }
        }

        Model<BattleModel, BaseModelEvent>.Instance.Camera.gameObject.SetActive(true);
    }

    public void ClearStageFocus()
    {
        foreach (var pair in m_ParserStore)
        {
            pair.Value.IsFocus = false;
        }
        Model<BattleModel, BaseModelEvent>.Instance.Camera.gameObject.SetActive(false);
    }

    /// <summary>
    /// This BattleType overload draws a fresh parser from the pool, while the int overload below
    /// looks up a running one. Types not listed return null.
    /// </summary>
    private IBattleParser GetParser(BattleType type)
    {
        switch (type)
        {
            case BattleType.Explore:
                return Singleton<PoolManager>.Instance.Impl<ExploreBattleParser>();
            case BattleType.Cave:
                return Singleton<PoolManager>.Instance.Impl<CaveBattleParser>();
            case BattleType.ToTown:
                return Singleton<PoolManager>.Instance.Impl<ToTownBattleParser>();
        }

        return null;
    }

    /// <summary>
    /// Returns the smallest positive integer not used as a key, so indices freed by finished
    /// battles are reused. Example: keys 1, 2 and 4 give 3; an empty store gives 1.
    /// </summary>
    private int GetBattleIndex()
    {
        int temp = 1;
        while (true)
        {
            if (!m_ParserStore.ContainsKey(temp))
            {
                break;
            }
            temp++;
        }

        return temp;
    }

    /// <summary>
    /// Nothing happens when either unit is null or dead. The signed value passed to FixHp is
    /// negative for damage and positive for cure and shoot-kill; any other effect type leaves it at
    /// 0.
    /// </summary>
    public void DoAttack(IUnit sponsor, IUnit target, SkillEffectType type)
    {
        if (sponsor != null && target != null && !sponsor.IsDead && !target.IsDead)
        {
            int hurt = 0;
            switch (type)
            {
                case SkillEffectType.Damage:
                    // Damage is at least 1. Example: Atk 10 against Def 4 gives -(6), kept as -6;
                    // Atk 3 against Def 5 gives 2, which Min clamps to -1.
                    hurt = Mathf.Min(-1 , -(sponsor.ProVo.Atk - target.ProVo.Def));
                    break;
                case SkillEffectType.Cure:
                    hurt = Mathf.Max(0, sponsor.ProVo.Atk);
                    break;
                case SkillEffectType.OnShootKill:
                    // The shoot-kill value is the target's full HpMax, never below 0.
                    hurt = Mathf.Max(0, target.ProVo.HpMax);
                    break;
            }
            
            Singleton<LogMgr>.Instance.Log("【"+sponsor.Name+sponsor.Id+"】攻击【"+target.Name+target.Id+"】造成【"+hurt+"】伤害。");
            
            // Each side records the other, so the relation is symmetric.
            sponsor.AddBattleRelation(target.Id);
            target.AddBattleRelation(sponsor.Id);
            
            // Every hit wears the attacker's weapon and the target's armour whatever the effect
            // type; both helpers act only on Risker units.
            ExpendWeaponDurability(sponsor);
            ExpendArmorDurability(target);
            
            // Battle boxes get no floating number but still take the HP change below.
            if (target.UnitType != UnitType.BattleBox)
            {
                var mathValue = Singleton<PoolManager>.Instance.Impl<BattleMathValue>();
                mathValue.AddEventListener(BattleMathType.Complete, MathValuePlayComplete);
                m_MathValues.Add(mathValue);

                Vector3 position = target.Position;
                var parser = Singleton<BattleManager>.Instance.GetParser(target.BattleIndex);
                // Enemy targets show the number in the yellow quality color, all other forces in
                // red.
                Color color = target.ForceType == ForceType.Enemy ? QualityUtils.GetColor(QualityType.Yellow) : QualityUtils.GetColor(QualityType.Red);
                // A target actively fighting in its battle gets the number raised 0.6 instead of
                // 0.3, with 1.5 instead of 1 as the last Play argument.
                if (parser != null && parser.IsFighting(target.Id))
                {
                    position.y += 0.6f;
                    mathValue.Play(hurt, color, Model<MapModel, MapModelEventType>.Instance.MathTransform, position,
                        1.5f);
                }
                else
                {
                    position.y += 0.3f;
                    mathValue.Play(hurt, color, Model<MapModel, MapModelEventType>.Instance.MathTransform, position,
                        1f);
                }
            }

            target.FixHp(hurt);
        }
    }
    
    /// <summary>
    /// Subtracts the weapon's per-hit durability cost. At 0 or below, a reward pop-up for the item
    /// is shown when GetRewardPopArgs returns one, and the weapon slot's equipment is destroyed.
    /// </summary>
    private void ExpendWeaponDurability(IUnit unit)
    {
        if (unit.UnitType == UnitType.Risker)
        {
            var rsk = unit as RiskerActor;
            if (rsk != null)
            {
                var weapon = rsk.GetUsingEquip(ItemType.Weapon);
                if (weapon != null)
                {
                    weapon.Vo.Durability -= weapon.Lo.DurabilityExpend;
                    if (weapon.Vo.Durability <= 0)
                    {
                        var vo = ActorProUtils.GetRewardPopArgs(
                            rsk.Id.ToString(), RewardType.ActorItem,
                            -1, weapon.Lo, false);
                        if (vo != null)
                        {
                            rsk.PopReward(vo);
                        }
                        rsk.DestroyUsingEquip(ItemType.Weapon);
                    }
                }
            }
        }
    }

    private void ExpendArmorDurability(IUnit unit)
    {
        if (unit.UnitType == UnitType.Risker)
        {
            var rsk = unit as RiskerActor;
            if (rsk != null)
            {
                // The list stays null until one of the six slots holds an equipped item, so a unit
                // with no armour allocates nothing.
                List<ItemVoData> armors = null;
                armors = GetUsingArmors(armors, rsk, ItemType.Hat);
                armors = GetUsingArmors(armors, rsk, ItemType.Coat);
                armors = GetUsingArmors(armors, rsk, ItemType.Glove);
                armors = GetUsingArmors(armors, rsk, ItemType.Shoe);
                armors = GetUsingArmors(armors, rsk, ItemType.Necklace);
                armors = GetUsingArmors(armors, rsk, ItemType.Ring);

                if (armors != null)
                {
                    for (int i = 0; i < armors.Count; i++)
                    {
                        var armor = armors[i];
                        if (armor != null)
                        {
                            armor.Vo.Durability -= armor.Lo.DurabilityExpend;
                            if (armor.Vo.Durability <= 0)
                            {
                                var vo = ActorProUtils.GetRewardPopArgs(
                                    rsk.Id.ToString(), RewardType.ActorItem,
                                    -1, armor.Lo, false);
                                if (vo != null)
                                {
                                    rsk.PopReward(vo);
                                }
                                
                                // Destroys by the item's own config type, which is the slot it was
                                // collected from.
                                rsk.DestroyUsingEquip(armor.Lo.Type);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Threads one lazily created list through successive slot lookups, returning the input
    /// unchanged, possibly null, when the slot is empty.
    /// </summary>
    private List<ItemVoData> GetUsingArmors(List<ItemVoData> armors, IActor actor, ItemType type)
    {
        var armor = actor.GetUsingEquip(type);
        if (armor != null)
        {
            if (armors == null)
                armors = new List<ItemVoData>();
            armors.Add(armor);
        }
        return armors;
    }

    /// <summary>
    /// The Contains check makes recovery happen once: after Destroy clears m_MathValues, a late
    /// Complete event is ignored instead of recovering the value again.
    /// </summary>
    private void MathValuePlayComplete(IEventListener<BattleMathType> target, object args = null)
    {
        var value = target as BattleMathValue;
        if (m_MathValues.Contains(value))
        {
            m_MathValues.Remove(value);
            Singleton<PoolManager>.Instance.Recover(value);
        }
    }

    public IBattleParser GetParser(int stageId)
    {
        if (m_ParserStore.ContainsKey(stageId))
        {
            return m_ParserStore[stageId];
        }
        return null;
    }

    /// <summary>
    /// Both store entries are removed before the callback runs, so a callback that creates a new
    /// battle can reuse the same index. The event args must be a boxed BattleResultType, otherwise
    /// the cast throws.
    /// </summary>
    private void BattleCompleteHandler(IEventListener<BattleEventType> target, object args)
    {
        var parser = target as IBattleParser;
        
        if (m_ParserStore.ContainsKey(parser.Index))
        {
            m_ParserStore.Remove(parser.Index);
            
            if (m_CallbackStore.ContainsKey(parser.Index))
            {
                var callbackVo = m_CallbackStore[parser.Index];
                m_CallbackStore.Remove(parser.Index);
                
                var result = (BattleResultType) args;
                callbackVo.Callback.Invoke(result, callbackVo.Args);
            }
            // The parser goes back to the pool after its callback, even when no callback was
            // stored.
            Singleton<PoolManager>.Instance.Recover(parser);
        }
    }

    public void AddBattleLog(int index, string info)
    {
        var parser = GetParser(index);
        if (parser != null)
        {
            parser.AddLog(info);
        }
    }

    public void RemoveActor(long id)
    {
        var unit = Singleton<MapManager>.Instance.GetUnit<IActor>(id);
        var parser = GetParser(unit.BattleIndex);
        if (parser != null)
        {
            parser.RemoveActor(id);
        }
    }
    
    /// <summary>
    /// Builds len enemy-force battle-box entries, each given the passed name; len of 0 or less
    /// returns an empty list. Every entry holds the same natures list reference.
    /// </summary>
    public List<EnemyVo> GetBoxList(int len, string skin, string name, List<int> natures)
    {
        var list = new List<EnemyVo>();
        for (; len > 0; len--)
        {
            var slot = Model<BattleModel, BaseModelEvent>.Instance.GetEnemyRewardBox(skin, name);
            slot.Name = name;
            slot.Type = UnitType.BattleBox;
            slot.ForceType = ForceType.Enemy;
            slot.IdeaType = IdeaStateType.BattleBox;
            slot.Natures = natures;
            list.Add(slot);
        }
        return list;
    }

    /// <summary>
    /// Works like the box builder but for battle enemies of the given level and attack range, and
    /// also copies the name into each entry's SkinVo.
    /// </summary>
    public List<EnemyVo> GetEnemyList(int len, int level, float atkRange, string skin, string name, bool isReverse, List<int> natures)
    {
        var list = new List<EnemyVo>();
        for (; len > 0; len--)
        {
            var slot = Model<BattleModel, BaseModelEvent>.Instance.GetEnemyVo(level, skin, name, isReverse, atkRange);
            slot.Name = name;
            slot.Type = UnitType.BattleEnemy;
            slot.ForceType = ForceType.Enemy;
            slot.IdeaType = IdeaStateType.BattleEnemy;
            slot.SkinVo.Name = slot.Name;
            slot.Natures = natures;
            list.Add(slot);
        }
        return list;
    }

    /// <summary>
    /// Boss entries come from GetBossVo and get the same enemy settings, without touching SkinVo.
    /// </summary>
    public List<EnemyVo> GetBossList(int len, int level, float atkRange, string skin, string name, bool isReverse, List<int> natures)
    {
        var list = new List<EnemyVo>();
        for (; len > 0; len--)
        {
            var slot = Model<BattleModel, BaseModelEvent>.Instance.GetBossVo(level, skin, name, isReverse, atkRange);
            slot.Name = name;
            slot.Type = UnitType.BattleEnemy;
            slot.ForceType = ForceType.Enemy;
            slot.IdeaType = IdeaStateType.BattleEnemy;
            slot.Natures = natures;
            list.Add(slot);
        }
        return list;
    }

    /// <summary>
    /// Sums the TaskCost of each fighter's level config. Example: two fighters whose level configs
    /// cost 10 and 15 give 25; an empty list gives 0.
    /// </summary>
    public int GetBattleCost(List<long> fighters)
    {
        int cost = 0;
        if (fighters.Count > 0)
        {
            for (int i = fighters.Count, j = 0; j < i; j++)
            {
                var levelLo =
                    ActorLevelConfigLO.Get(Model<RiskerModel, RiskerModelEvent>.Instance
                        .GetRiskerVo(fighters[j]).Level);
                cost += levelLo.TaskCost;
            }
        }
        return cost;
    }

    public BulletMono GetBulletMono(BulletType type)
    {
        string prefabName = null;
        // Gun and Default share the gun prefab; any other unlisted type returns null before
        // anything is loaded.
        switch (type)
        {
            case BulletType.Arrow:
                prefabName = "BulletArrow";
                break;
            case BulletType.Gun:
            case BulletType.Default:
                prefabName = "BulletGun";
                break;
            case BulletType.Bomb:
                prefabName = "BulletBomb";
                break;
            case BulletType.HandBomb:
                prefabName = "HandBomb";
                break;
            case BulletType.BulletBottle:
                prefabName = "BulletBottle";
                break;
        }

        if (prefabName == null)
            return null;

        GameObject go;
        // The first request per type instantiates the prefab once, deactivates it and parks it
        // under the cache transform; that template is only cloned, never handed out.
        if (!m_BulletCaches.ContainsKey(type))
        {
            var caching = UnityEngine.Object.Instantiate(Singleton<GameResMgr>.Instance.GetPrefab(prefabName, PrefabSubFolderName.Bullets)) as GameObject;
            caching.SetActive(false);
            caching.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
            m_BulletCaches.Add(type, caching);
        }

        go = m_BulletCaches[type];
        return GetBulletMono(go);
    }

    /// <summary>
    /// Clones the given object, so a clone of the inactive template starts inactive. Null input
    /// returns null.
    /// </summary>
    public BulletMono GetBulletMono(GameObject go)
    {
        if (go != null)
        {
            return UnityEngine.Object.Instantiate(go).GetComponent<BulletMono>();
        }
        return null;
    }

    public int GetBattleCount()
    {
        return m_ParserStore.Count;
    }

    /// <summary>
    /// Tears down all battles without invoking any result callback. Each Finished listener is
    /// removed before its parser goes back to the pool, so later events from a reused parser do not
    /// reach BattleCompleteHandler.
    /// </summary>
    public void Destroy()
    {
        ClearStageFocus();
        foreach (var parser in m_ParserStore)
        {
            parser.Value.RemoveEventListener(BattleEventType.Finished, BattleCompleteHandler);
            Singleton<PoolManager>.Instance.Recover(parser.Value);
        }
        m_ParserStore.Clear();
        m_CallbackStore.Clear();
        
        // Effects still playing are recovered here; their later Complete events find the list
        // empty and are ignored.
        if (m_MathValues.Count > 0)
        {
            for (int i = 0; i < m_MathValues.Count; i++)
            {
                Singleton<PoolManager>.Instance.Recover(m_MathValues[i]);
            }
            m_MathValues.Clear();
        }
    }
}
