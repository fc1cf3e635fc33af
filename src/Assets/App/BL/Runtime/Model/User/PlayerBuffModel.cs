/*
 * Keeps the player's active timed or permanent buffs and the stat bonuses they give. Each buff id
 * gets one pooled PlayerBuffParser that holds its saved times and config, and checks each late
 * update whether its end tick has passed; when it has, it raises Finished, and the model removes
 * the buff. While a buff is active, its flat and rate bonuses are summed per buff type, and reads
 * scale those sums by the current game mode's factor. Active buffs are written to the user cache
 * on save and re-added from it on init, keeping their saved times.
 */
using Common;
using Player;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One active buff: its saved times plus its config row. Start and end times are in DateTime ticks
/// (10,000,000 per second), and an EndTime of -1 marks a buff that never expires.
/// </summary>
public class PlayerBuffParser : EventListener<PlayerBuffModelEventType>, IPoolInstance, IForceLateUpdate, IMonoHandler
{
    private PlayerBuffVo m_Vo;
    private PlayerBuffConfigLO m_Lo;

    public int Id { get { return m_Vo.Id; } }
    public PlayerBuffVo Vo { get { return m_Vo; } }
    public PlayerBuffConfigLO Lo { get { return m_Lo; } }

    public void Init(PlayerBuffVo vo)
    {
        m_Vo = vo;
        m_Lo = PlayerBuffConfigLO.Get(m_Vo.Id);
        // Only buffs with an end after their start are registered for per-frame checks; a
        // permanent buff (EndTime -1) never is, so it never raises Finished.
        if (m_Vo.EndTime > m_Vo.StartTime)
        {
            Singleton<UpdateManager>.Instance.AddHandler(this);
        }
    }

    /// <summary>
    /// Stacks more duration onto this buff, or makes it permanent when alwaysValid is set, which
    /// also stops the per-frame check.
    /// </summary>
    public void AddOverlyTime(float time, bool alwaysValid = false)
    {
        if (alwaysValid)
        {
            m_Vo.EndTime = -1;
            Singleton<UpdateManager>.Instance.RemoveHandler(this);
        }
        else
        {
            // A negative end (the permanent marker) is reset to 0 before the added time is
            // applied.
            if (m_Vo.EndTime < 0)
            {
                m_Vo.EndTime = 0;
            }
            // The seconds value is converted to a whole number and scaled to ticks: 30 seconds
            // adds 300,000,000 ticks.
            m_Vo.EndTime += Convert.ToInt64(time) * 10000000;
        }
    }

    public void OnLateUpdate(float deltaTime)
    {
        // Compares the unbiased clock's ticks with the end tick; Finished is raised on every frame
        // past the end until the model removes and recycles this parser, which unregisters it.
        if (UnbiasedTime.Instance.Now().Ticks >= m_Vo.EndTime)
        {
            DispatchEvent(PlayerBuffModelEventType.Finished);
        }
    }

    #region impl from IPoolInstance
    public void Impl()
    {
    }

    public void Recover()
    {
        // Unregistering before the fields are cleared stops OnLateUpdate from reading a null Vo
        // after the parser goes back to the pool.
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        m_Vo = null;
        m_Lo = null;
    }
    #endregion
}

public class PlayerBuffModel : Model<PlayerBuffModel, PlayerBuffModelEventType>
{
    /// <summary>
    /// One parser per buff id; a second add of the same id extends or is ignored, never duplicates.
    /// </summary>
    private Dictionary<int, PlayerBuffParser> m_ParserStore = new Dictionary<int, PlayerBuffParser>();
    /// <summary>
    /// Running sums of the flat bonuses from all active buffs, keyed by buff type. They are raw
    /// config values; the game-mode factor is applied only when they are read.
    /// </summary>
    private Dictionary<PlayerBuffType, int> m_ProfixValueStore = new Dictionary<PlayerBuffType, int>();
    /// <summary>
    /// Running sums of the rate bonuses, kept the same way as the flat sums.
    /// </summary>
    private Dictionary<PlayerBuffType, float> m_ProfixRateValueStore = new Dictionary<PlayerBuffType, float>();

    private PlayerBuffModelVo m_ModelVo;

    private GameModeConfigLO m_CurModelLo;

    public override string ModelName
    {
        get
        {
            return "PlayerBuffModel";
        }
    }

    /// <summary>
    /// Needs UserModel's GameModeLo to be set already, since the bonus getters multiply by it.
    /// Saved buffs are re-added through AddBuff(vo), which keeps their original start and end
    /// ticks, so a buff that expired while the game was closed finishes on its first late update.
    /// </summary>
    public override void InitModelCacheData()
    {
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<PlayerBuffModelVo>(ModelName);
        if (m_ModelVo == null)
        {
            m_ModelVo = new PlayerBuffModelVo();
        }
        m_CurModelLo = Model<UserModel, UserModelEventType>.Instance.GameModeLo;

        if (m_ModelVo.BuffStore.Count > 0)
        {
            var enumerator = m_ModelVo.BuffStore.GetEnumerator();
            while (enumerator.MoveNext())
            {
                AddBuff(enumerator.Current.Value);
            }
            enumerator.Dispose();
        }
    }

    public void AddBuff(PlayerBuffVo vo)
    {
        // For an id that is already active: if the config allows overlapping, the config Time is
        // added (or the buff becomes permanent when the incoming vo has a negative end); otherwise
        // the new buff is dropped. Bonuses are not added again in either case.
        if (m_ParserStore.ContainsKey(vo.Id))
        {
            var parserOld = m_ParserStore[vo.Id];
            if (parserOld.Lo.IsOverly)
            {
                parserOld.AddOverlyTime(parserOld.Lo.Time, vo.EndTime < 0);
                DispatchEvent(PlayerBuffModelEventType.TimeUpdate, vo.Id);
            }
            return;
        }

        // The Finished listener ties the parser's expiry back to RemoveBuff through
        // BuffCompleteHandler.
        var parser = Singleton<PoolManager>.Instance.Impl<PlayerBuffParser>();
        parser.Init(vo);
        parser.AddEventListener(PlayerBuffModelEventType.Finished, BuffCompleteHandler);
        m_ParserStore.Add(vo.Id, parser);

        var lo = PlayerBuffConfigLO.Get(vo.Id);
        AddProFix(lo);

        DispatchEvent(PlayerBuffModelEventType.Add, vo.Id);
        CareEventHandler(lo);
    }

    public void AddBuff(int id, bool alwaysValid = false)
    {
        var lo = PlayerBuffConfigLO.Get(id);
        if (m_ParserStore.ContainsKey(id))
        {
            var parserOld = m_ParserStore[id];
            if (parserOld.Lo.IsOverly)
            {
                parserOld.AddOverlyTime(parserOld.Lo.Time, alwaysValid);
                DispatchEvent(PlayerBuffModelEventType.TimeUpdate, id);
            }
            return;
        }

        var vo = new PlayerBuffVo();
        vo.Id = id;
        var now = UnbiasedTime.Instance.Now().Ticks;
        vo.StartTime = now;
        // Permanent buffs get -1; timed ones end now plus the config Time in ticks, e.g. Time 60
        // gives now + 600,000,000.
        vo.EndTime = alwaysValid ? -1 : now + Convert.ToInt64(lo.Time) * 10000000;
        
        var parser = Singleton<PoolManager>.Instance.Impl<PlayerBuffParser>();
        parser.Init(vo);
        parser.AddEventListener(PlayerBuffModelEventType.Finished, BuffCompleteHandler);
        m_ParserStore.Add(vo.Id, parser);

        AddProFix(lo);

        DispatchEvent(PlayerBuffModelEventType.Add, id);
        CareEventHandler(lo);
    }

    public void RemoveBuff(int id)
    {
        if (m_ParserStore.ContainsKey(id))
        {
            var parser = m_ParserStore[id];
            // The config is read before the parser is recycled because Recover clears its Lo. The
            // speed events are raised after removal so listeners read the reduced sums.
            m_ParserStore.Remove(id);

            var lo = parser.Lo;
            RemoveProFix(lo);

            Singleton<PoolManager>.Instance.Recover(parser);
            DispatchEvent(PlayerBuffModelEventType.Remove, id);

            CareEventHandler(lo);
        }
    }

    /// <summary>
    /// Adds each bonus to its type's sum, creating the entry on first use. Example: two active
    /// buffs giving +10 and +5 to one type leave a sum of 15.
    /// </summary>
    private void AddProFix(PlayerBuffConfigLO lo)
    {
        if (lo.ProFix != null && lo.ProFix.Count > 0)
        {
            var enumerator = lo.ProFix.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!m_ProfixValueStore.ContainsKey(enumerator.Current.Key))
                {
                    m_ProfixValueStore.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
                else
                {
                    var type = enumerator.Current.Key;
                    m_ProfixValueStore[type] = m_ProfixValueStore[type] + enumerator.Current.Value;
                }
            }
            enumerator.Dispose();
        }

        if (lo.ProFixRate != null && lo.ProFixRate.Count > 0)
        {
            var enumerator = lo.ProFixRate.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!m_ProfixRateValueStore.ContainsKey(enumerator.Current.Key))
                {
                    m_ProfixRateValueStore.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
                else
                {
                    var type = enumerator.Current.Key;
                    m_ProfixRateValueStore[type] = m_ProfixRateValueStore[type] + enumerator.Current.Value;
                }
            }
            enumerator.Dispose();
        }
    }

    /// <summary>
    /// Subtracts exactly what AddProFix added for the same config. Entries stay in the store at 0
    /// rather than being deleted. Example: removing the +5 buff from a sum of 15 leaves 10.
    /// </summary>
    private void RemoveProFix(PlayerBuffConfigLO lo)
    {
        if (lo.ProFix != null && lo.ProFix.Count > 0)
        {
            var enumerator = lo.ProFix.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var type = enumerator.Current.Key;
                m_ProfixValueStore[type] = m_ProfixValueStore[type] - enumerator.Current.Value;
            }
            enumerator.Dispose();
        }

        if (lo.ProFixRate != null && lo.ProFixRate.Count > 0)
        {
            var enumerator = lo.ProFixRate.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var type = enumerator.Current.Key;
                m_ProfixRateValueStore[type] = m_ProfixRateValueStore[type] - enumerator.Current.Value;
            }
            enumerator.Dispose();
        }
    }

    public PlayerBuffVo GetBuffVo(int id)
    {
        if (m_ParserStore.ContainsKey(id))
        {
            return m_ParserStore[id].Vo;
        }
        return null;
    }

    /// <summary>
    /// Returns null, not an empty list, when no buff is active.
    /// </summary>
    public List<PlayerBuffVo> GetValidBuffs()
    {
        if (m_ParserStore.Count > 0)
        {
            List<PlayerBuffVo> vos = new List<PlayerBuffVo>();
            var enumerator = m_ParserStore.GetEnumerator();
            while (enumerator.MoveNext())
            {
                vos.Add(enumerator.Current.Value.Vo);
            }
            enumerator.Dispose();
            return vos;
        }

        return null;
    }

    /// <summary>
    /// The target is the parser that raised Finished, so its id finds the entry to remove.
    /// </summary>
    private void BuffCompleteHandler(IEventListener<PlayerBuffModelEventType> target, object args)
    {
        var parser = target as PlayerBuffParser;
        RemoveBuff(parser.Id);
    }

    public override void SaveCacheData()
    {
        // The saved store is rebuilt from the live parsers, so buffs removed since the last save
        // are dropped from it.
        m_ModelVo.BuffStore.Clear();
        if (m_ParserStore.Count > 0)
        {
            var enumerator = m_ParserStore.GetEnumerator();
            while (enumerator.MoveNext())
            {
                m_ModelVo.BuffStore.Add(enumerator.Current.Value.Vo.Id, enumerator.Current.Value.Vo);
            }
            enumerator.Dispose();
        }
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    /// <summary>
    /// Scales the flat sum by the game-mode factor and floors it: a sum of 15 with factor 1.5 gives
    /// 22. Types never added return 0.
    /// </summary>
    public int GetProFixValue(PlayerBuffType type)
    {
        if (m_ProfixValueStore.ContainsKey(type))
        {
            return Mathf.FloorToInt(m_ProfixValueStore[type] * m_CurModelLo.AdFacotr);
        }
        return 0;
    }

    /// <summary>
    /// Same scaling as the flat value, without flooring.
    /// </summary>
    public float GetProFixRate(PlayerBuffType type)
    {
        if (m_ProfixRateValueStore.ContainsKey(type))
        {
            return m_ProfixRateValueStore[type] * m_CurModelLo.AdFacotr;
        }
        return 0;
    }
    
    /// <summary>
    /// Builds one localized line per bonus, labeled by the key "PlayerBuffType_" plus the type
    /// name; flat values show the scaled number and rates show a percent. It reads the game-mode
    /// factor from UserModel at call time, not from the one cached at init.
    /// </summary>
    public List<string> GetBuffDesc(PlayerBuffConfigLO lo)
    {
        List<string> descList = new List<string>();
        if (lo.ProFix != null && lo.ProFix.Count > 0)
        {
            var proEnumerator = lo.ProFix.GetEnumerator();
            while (proEnumerator.MoveNext())
            {
                var sign = StringUtils.GetValueSign(proEnumerator.Current.Value);
                var val = proEnumerator.Current.Value * Model<UserModel, UserModelEventType>.Instance.GameModeLo.AdFacotr;
                string desc = LaMgr.GetLa("PlayerBuffType_" + proEnumerator.Current.Key) + " " + sign + val;
                descList.Add(desc);
            }
            proEnumerator.Dispose();
        }

        if (lo.ProFixRate != null && lo.ProFixRate.Count > 0)
        {
            var fixEnumerator = lo.ProFixRate.GetEnumerator();
            while (fixEnumerator.MoveNext())
            {
                var sign = StringUtils.GetValueSign(fixEnumerator.Current.Value);
                var val = fixEnumerator.Current.Value * Model<UserModel, UserModelEventType>.Instance.GameModeLo.AdFacotr;
                string desc = LaMgr.GetLa("PlayerBuffType_" + fixEnumerator.Current.Key) + " " + sign + StringUtils.ToPercent(val,0) + "%";
                descList.Add(desc);
            }
            fixEnumerator.Dispose();
        }

        return descList;
    }

    private bool HasBuffType(PlayerBuffConfigLO lo,PlayerBuffType type)
    {
        if (lo.ProFix != null && lo.ProFix.ContainsKey(type))
        {
            return true;
        }
        if (lo.ProFixRate != null && lo.ProFixRate.ContainsKey(type))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raised on both add and remove so movement code for visitors and residents re-reads the speed
    /// bonuses after they change.
    /// </summary>
    private void CareEventHandler(PlayerBuffConfigLO lo)
    {
        if (HasBuffType(lo, PlayerBuffType.VisitorMoveSpeed))
        {
            DispatchEvent(PlayerBuffModelEventType.VisitorSpeedAffect);
        }

        if (HasBuffType(lo, PlayerBuffType.ResidentMoveSpeed))
        {
            DispatchEvent(PlayerBuffModelEventType.ResidentSpeedAffect);
        }
    }

    public override void ClearCacheData()
    {
        // Every parser goes back to the pool, and Recover unregisters it from per-frame updates,
        // before the maps are cleared.
        if (m_ParserStore.Count > 0)
        {
            var enumerator = m_ParserStore.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Singleton<PoolManager>.Instance.Recover(enumerator.Current.Value);
            }
            enumerator.Dispose();
            m_ParserStore.Clear();
        }
        m_ProfixValueStore.Clear();
        m_ProfixRateValueStore.Clear();

        m_ModelVo = null;
        base.ClearCacheData();
    }
}

/// <summary>
/// Saved form of the model: active buffs keyed by buff id.
/// </summary>
public class PlayerBuffModelVo
{
    public Dictionary<int, PlayerBuffVo> BuffStore = new Dictionary<int, PlayerBuffVo>();
}

public class PlayerBuffVo
{
    public int Id;
    public long StartTime;
    /// <summary>
    /// End in DateTime ticks; -1 means the buff never expires.
    /// </summary>
    public long EndTime;
    public float Factor = 1;
}
