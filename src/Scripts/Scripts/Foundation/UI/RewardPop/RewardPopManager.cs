/*
 * Queues reward pops per id and plays them through pooled BaseRewardPop-style elements. PlayPop
 * enqueues the arguments and plays at once if no pop with that id is live. Each play stamps the
 * id's next allowed time 0.35 to 0.45 s ahead, and OnLateUpdate starts at most one queued pop per
 * frame whose time has passed. Completion recycles the element and starts the id's next queued
 * pop. The manager also pools glyph SpriteRenderers: Init loads named templates, GetSignSprite
 * clones them or reuses returned ones, and RecoverSignSprite takes them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardPopArgs {
    /// <summary>
    /// Groups pops into one queue and one live list; pops sharing an id play in order.
    /// </summary>
    public string Id;
    public RewardPopType Type;
    public Items.ItemConfigLO ItemLo;
    /// <summary>
    /// Overwritten by PlayPop with its offset argument.
    /// </summary>
    public Vector3 Offset;
    public int Value;

    public bool IsCrit;
}
/// <summary>
/// 特效队列消失管理器
/// </summary>
public class RewardPopManager : Singleton<RewardPopManager>, IForceLateUpdate {

    private const float PlayInterval = 0.4f;
    /// <summary>
    /// Bounds of the random gap between two starts for the same id.
    /// </summary>
    private const float PlayIntervalMin = 0.35f;
    private const float PlayIntervalMax = 0.45f;

    //类型缓存区
    private Dictionary<RewardPopType, Type> m_TypeStore = new Dictionary<RewardPopType, Type>();
    //渲染数据缓存区
    private Dictionary<string, List<IRewardPopElm>> m_Store = new Dictionary<string, List<IRewardPopElm>>();
    //参数区
    private Dictionary<string, List<RewardPopArgs>> m_ArgsStock = new Dictionary<string, List<RewardPopArgs>>();
    //最近播放时间
    private Dictionary<string, float> m_LastPlayedStock = new Dictionary<string, float>();
    //图片缓存区
    private Dictionary<string, SpriteRenderer> m_SignSpriteStore = new Dictionary<string, SpriteRenderer>();
    //图片缓存区
    private Dictionary<string, List<SpriteRenderer>> m_SignSpriteCacheStore = new Dictionary<string, List<SpriteRenderer>>();

    /// <summary>
    /// Maps each pop type to the class the pool creates; Dictionary.Add throws if a type is listed
    /// twice, and an unlisted type makes GetRewardPop return null.
    /// </summary>
    public RewardPopManager()
    {
        m_TypeStore.Add(RewardPopType.Cargo, typeof(CargoRewardPop));
        m_TypeStore.Add(RewardPopType.Gold, typeof(GoldRewardPop));
        m_TypeStore.Add(RewardPopType.ActorGold, typeof(ActorGoldRewardPop));
        m_TypeStore.Add(RewardPopType.Research, typeof(ResearchRewardPop));
        m_TypeStore.Add(RewardPopType.Level, typeof(LevelRewardPop));

        m_TypeStore.Add(RewardPopType.BreakGun, typeof(BreakGunRewardPop));
        m_TypeStore.Add(RewardPopType.BreakBomb, typeof(BreakBombRewardPop));
        m_TypeStore.Add(RewardPopType.BreakMelee, typeof(BreakMeleeRewardPop));
        m_TypeStore.Add(RewardPopType.BreakHat, typeof(BreakHatRewardPop));
        m_TypeStore.Add(RewardPopType.BreakCoat, typeof(BreakCoatRewardPop));
        m_TypeStore.Add(RewardPopType.BreakGlove, typeof(BreakGloveRewardPop));
        m_TypeStore.Add(RewardPopType.BreakShoe, typeof(BreakShoeRewardPop));
        m_TypeStore.Add(RewardPopType.BreakNecklace, typeof(BreakNecklaceRewardPop));
        m_TypeStore.Add(RewardPopType.BreakRing, typeof(BreakRingRewardPop));

        m_TypeStore.Add(RewardPopType.EquipGun, typeof(EquipGunRewardPop));
        m_TypeStore.Add(RewardPopType.EquipBomb, typeof(EquipBombRewardPop));
        m_TypeStore.Add(RewardPopType.EquipMelee, typeof(EquipMeleeRewardPop));
        m_TypeStore.Add(RewardPopType.EquipHat, typeof(EquipHatRewardPop));
        m_TypeStore.Add(RewardPopType.EquipCoat, typeof(EquipCoatRewardPop));
        m_TypeStore.Add(RewardPopType.EquipGlove, typeof(EquipGloveRewardPop));
        m_TypeStore.Add(RewardPopType.EquipShoe, typeof(EquipShoeRewardPop));
        m_TypeStore.Add(RewardPopType.EquipNecklace, typeof(EquipNecklaceRewardPop));
        m_TypeStore.Add(RewardPopType.EquipRing, typeof(EquipRingRewardPop));
    }
    /// <summary>
    /// Must run before any glyph is requested, and it registers OnLateUpdate with the update
    /// manager.
    /// </summary>
    public void Init()
    {
        InitValueStore();
        Singleton<UpdateManager>.Instance.AddHandler(this);
    }
    private void InitValueStore()
    {
        // Templates load only once; after Destroy the store is kept, so a later Init does not
        // reload them.
        if (m_SignSpriteStore.Count <= 0)
        {
            GameObject store = GameObject.Instantiate(Singleton<GameResMgr>.Instance.GetPrefab("PopMathStore", PrefabSubFolderName.Actors)) as GameObject;
            AddSignStore(store);
        }
    }
    private void AddSignStore(GameObject goStore)
    {
        if (goStore != null)
        {
            goStore.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
            goStore.SetActive(false);

            // Includes inactive children, and every template is keyed by its GameObject name, so
            // duplicate names make Add throw.
            SpriteRenderer[] renders = goStore.transform.GetComponentsInChildren<SpriteRenderer>(true);
            if (renders != null && renders.Length > 0)
            {
                for (int i = 0; i < renders.Length; i++)
                {
                    SpriteRenderer render = renders[i];
                    m_SignSpriteStore.Add(render.name, render);
                }
            }
        }
    }
    /// <summary>
    /// Returns the oldest returned renderer for this name if one is free; otherwise it clones the
    /// template. An unknown name logs an error and returns null.
    /// </summary>
    public SpriteRenderer GetSignSprite(string str)
    {
        List<SpriteRenderer> cacheRenders = null;
        if (m_SignSpriteCacheStore.ContainsKey(str))
        {
            cacheRenders = m_SignSpriteCacheStore[str];
        }
        else
        {
            cacheRenders = new List<SpriteRenderer>();
            m_SignSpriteCacheStore.Add(str, cacheRenders);
        }
        if (cacheRenders.Count > 0)
        {
            SpriteRenderer cacheRender = cacheRenders[0];
            cacheRender.gameObject.SetActive(true);
            cacheRenders.RemoveAt(0);
            return cacheRender;
        }
        else
        {
            if (m_SignSpriteStore.ContainsKey(str))
            {
                // Clones are not tracked here; they enter the free list only when
                // RecoverSignSprite is called for them.
                SpriteRenderer copyRender = GameObject.Instantiate<SpriteRenderer>(m_SignSpriteStore[str]);
                copyRender.gameObject.SetActive(true);
                return copyRender;
            }
            else
            {
                Singleton<LogMgr>.Instance.LogError("找不到指定资源:", str);
            }
        }
        return null;
    }
    /// <summary>
    /// Files the renderer under its current name, so callers must keep that name equal to the glyph
    /// key.
    /// </summary>
    public void RecoverSignSprite(SpriteRenderer sprite)
    {
        sprite.gameObject.SetActive(false);
        sprite.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
        if (!m_SignSpriteCacheStore.ContainsKey(sprite.name))
        {
            m_SignSpriteCacheStore.Add(sprite.name, new List<SpriteRenderer>());
        }
        m_SignSpriteCacheStore[sprite.name].Add(sprite);
    }
    /// <summary>
    /// Example: id "a" played at time 10 with a gap of 0.4 becomes eligible at 10.4; the first
    /// frame after that plays its next queued pop even if the previous one, lasting about 0.8 s, is
    /// still animating. The played flag stops the scan after one start per frame.
    /// </summary>
    public void OnLateUpdate(float deltaTime)
    {
        if (m_ArgsStock.Count > 0)
        {
            var iter = m_ArgsStock.GetEnumerator();
            bool played = false;
            while (!played && iter.MoveNext())
            {
                List<RewardPopArgs> stock = iter.Current.Value;
                if (stock.Count > 0)
                {
                    for (int i = 0, size = stock.Count; i < size; i++)
                    {
                        var args = stock[i];
                        // Every queued id was stamped by an earlier PlayStock, so this check in
                        // effect filters by time alone.
                        if (m_LastPlayedStock.ContainsKey(args.Id) && m_LastPlayedStock[args.Id] < Time.time)
                        {
                            PlayStock(args.Id);
                            played = true;
                            break;
                        }
                    }
                }
            }
            iter.Dispose();
        }
    }
    /// <summary>
    /// Plays immediately only when the id has no live pop; otherwise the args wait for OnLateUpdate
    /// or for the live pop's completion.
    /// </summary>
    public void PlayPop(RewardPopArgs popArgs, Vector3 offset)
    {
        if (!m_ArgsStock.ContainsKey(popArgs.Id))
        {
            m_ArgsStock.Add(popArgs.Id, new List<RewardPopArgs>());
        }
        popArgs.Offset = offset;
        m_ArgsStock[popArgs.Id].Add(popArgs);
        if (!IsPlaying(popArgs.Id))
        {
            PlayStock(popArgs.Id);
        }
    }
    /// <summary>
    /// Dequeues the front args (first in, first out), restamps the id's next allowed time, and
    /// takes a pooled element for the args' type, which must be mapped in m_TypeStore.
    /// </summary>
    private void PlayStock(string id)
    {
        if (m_ArgsStock.ContainsKey(id))
        {
            List<RewardPopArgs> stock = m_ArgsStock[id];
            if (stock.Count > 0)
            {
                RewardPopArgs args = stock[0];
                stock.RemoveAt(0);

                if (!m_LastPlayedStock.ContainsKey(id))
                {
                    m_LastPlayedStock.Add(id, Time.time + RandomUtils.GetRandom(PlayIntervalMin, PlayIntervalMax));
                }
                else
                {
                    m_LastPlayedStock[id] = Time.time + RandomUtils.GetRandom(PlayIntervalMin, PlayIntervalMax);
                }

                IRewardPopElm t = GetRewardPop(args.Type);

                if (!m_Store.ContainsKey(id))
                {
                    m_Store.Add(id, new List<IRewardPopElm>());
                }
                // Registered as live before Play, so IsPlaying already reports true for this id.
                m_Store[id].Add(t);

                // Subscribed before Play so the Complete dispatch reaches PlayCompleteHandler.
                t.AddEventListener(RewardPopEventType.Complete, PlayCompleteHandler);
                t.Play(args.Id, args.Offset, args.Value, args.IsCrit);
            }
        }
    }
    /// <summary>
    /// Unsubscribes first so the pooled element carries no stale handler, then removes it from the
    /// live list and returns it to the pool. It then starts the next queued pop for the same id, so
    /// a queue of three plays back to back.
    /// </summary>
    public void PlayCompleteHandler(IEventListener<RewardPopEventType> target, object args)
    {
        IRewardPopElm elm = target as IRewardPopElm;
        if (elm != null)
        {
            elm.RemoveEventListener(RewardPopEventType.Complete, PlayCompleteHandler);

            if (m_Store.ContainsKey(elm.Id))
            {
                m_Store[elm.Id].Remove(elm);
            }

            Singleton<PoolManager>.Instance.Recover(elm);

            PlayStock(elm.Id);
        }
    }
    private bool IsPlaying(string id)
    {
        return m_Store.ContainsKey(id) && m_Store[id].Count > 0;
    }
    /// <summary>
    /// Returns every live pop to the pool and drops queued args and timestamps; glyph templates and
    /// free lists are kept.
    /// </summary>
    public void Destroy()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);

        if (m_Store.Count > 0)
        {
            var iter = m_Store.GetEnumerator();
            while (iter.MoveNext())
            {
                List<IRewardPopElm> actives = iter.Current.Value;
                if (actives.Count > 0)
                {
                    for (int size = actives.Count, i = 0; i < size; i++)
                    {
                        Singleton<PoolManager>.Instance.Recover(actives[i]);
                    }
                }
            }
            iter.Dispose();
            m_Store.Clear();
        }
        if (m_ArgsStock.Count > 0)
        {
            m_ArgsStock.Clear();
        }
        m_LastPlayedStock.Clear();
    }
    /// <summary>
    /// 取弹出物
    /// </summary>
    /// <param name="type">类型</param>
    /// <returns></returns>
    public IRewardPopElm GetRewardPop(RewardPopType type)
    {
        if (m_TypeStore.ContainsKey(type))
        {
            Type t = m_TypeStore[type];
            return Singleton<PoolManager>.Instance.Impl(t) as IRewardPopElm;
        }
        return null;
    }
}
