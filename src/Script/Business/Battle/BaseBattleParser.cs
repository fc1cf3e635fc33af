/*
 * Runs one side-scrolling battle stage. Init stores the config, lays a row of tile sprites under a
 * root for this stage index, places the team members marked as in battle, and spawns the enemies
 * of the first queued event. Entry and exit calls move units between the map and the stage and
 * keep InBattleFighters in step; the parser is registered for fixed updates while someone is on
 * the stage. Each enemy death goes through SetEnemyDead: once the store empties, the event's box
 * reward is granted, the event is dequeued and the next one spawned, and when none remain victory
 * is dispatched. OnFixedUpdate moves a focused camera with the lead fighter, and Recover tears the
 * stage down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rewards;
using DG.Tweening;
using System.Linq;

/// <summary>
/// Results reach listeners as LogUpdate, ProgressUpdate and Finished events; subclasses hook into
/// entry and exit by overriding the virtual methods.
/// </summary>
public abstract class BaseBattleParser : EventListener<BattleEventType>, IBattleParser, IFixedUpdate
{
    /// <summary>
    /// Live battle record as well as setup: Fighters, InBattleFighters, RallyFighters, Events, Logs
    /// and Killed are all changed in place by the methods below.
    /// </summary>
    protected BattleConfigVo m_Config;
    protected Transform m_Root;
    protected Transform m_ActorTransform;
    protected Transform m_TileTransform;

    /// <summary>
    /// Tile pool that only grows; ClearTiles deactivates and reparents entries, and GetTileRender
    /// hands them back out by index on the next FillTiles.
    /// </summary>
    protected List<SpriteRenderer> m_Tiles = new List<SpriteRenderer>();

    protected bool m_IsFocus;
    protected Camera m_Camera;

    /// <summary>
    /// Enemies of the current event only, keyed by unit id; when it becomes empty, SetEnemyDead and
    /// RefreshEvents move on to the next event.
    /// </summary>
    protected Dictionary<long, BattleEnemyActor> m_EnemyStore = new Dictionary<long, BattleEnemyActor>();

    /// <summary>
    /// FillTiles lays ceil(Distance / 20.48) tiles, so a Distance of 50 gives 3 tiles.
    /// </summary>
    protected const float TileWidth = 20.48f;
    protected const float CameraHeightScale = 0.5f;
    /// <summary>
    /// OnFixedUpdate keeps camera x within [7.12, Distance - 7.12].
    /// </summary>
    protected const float CameraOffsetMinX = 7.12f;
    protected const float CameraZ = -100;
    protected const float ActorMinY = 1.2f;
    protected const float ActorMaxY = 2.4f;
    /// <summary>
    /// Default entry x relative to the actor root; RefreshEvents also adds it to the event
    /// distance, so with an event at 30 fighters are stored at 28.
    /// </summary>
    protected const float ActorEntryX = -2;
    protected const float EnemyExcursionDistanceX = 0.3f;

    /// <summary>
    /// Order matters: FillTiles creates m_ActorTransform, which actor placement and enemy parenting
    /// both use.
    /// </summary>
    public void Init(BattleConfigVo config, Transform parent)
    {
        m_Config = config;
        FillTiles(parent);
        InitActors();
        RefreshEvents();
    }

    /// <summary>
    /// Tags every team member with this stage index, then places only those whose stored distance
    /// is zero or more; negative distances stay off the stage.
    /// </summary>
    protected virtual void InitActors()
    {
        if (m_Config.Fighters != null && m_Config.Fighters.Count > 0)
        {
            for (int i = m_Config.Fighters.Count, j = 0; j < i; j++)
            {
                var actor = MapManager.Instance.GetUnit(m_Config.Fighters[j]);
                if (actor != null)
                    actor.BattleIndex = m_Config.Index;
            }
        }

        if (m_Config.InBattleFighters != null && m_Config.InBattleFighters.Count > 0)
        {
            var allActors = m_Config.InBattleFighters.GetEnumerator();
            while (allActors.MoveNext())
            {
                if (allActors.Current.Value >= 0)
                {
                    // The fighter's actor data is refreshed from its model record before
                    // placement.
                    RiskerVo vo = RiskerModel.Instance.GetRiskerVo(allActors.Current.Key);
                    RiskerModel.Instance.UpdateActorVo(vo);
                    ActorEntry(allActors.Current.Key, allActors.Current.Value);
                }
            }
            allActors.Dispose();
        }
    }

    /// <summary>
    /// Records the id with the given distance unless it is already listed; an existing entry keeps
    /// its stored value while the actor is still placed at the passed distance.
    /// </summary>
    public virtual void ActorEntry(long id, float distance = ActorEntryX)
    {
        if (!m_Config.InBattleFighters.ContainsKey(id))
            m_Config.InBattleFighters.Add(id, distance);

        IActor actor = MapManager.Instance.GetUnit<IActor>(id);
        // Stops following a unit that is about to be moved onto the stage.
        if (CameraManager.Instance.FollowTarget == actor.DisplayObject)
            CameraManager.Instance.StopFollow();
        // The same random value is used for y and z, so an actor's depth matches its height within
        // the 1.2–2.4 band.
        var y = RandomUtils.GetRandom(ActorMinY, ActorMaxY);
        // The collider handler is off during the move and back on afterwards.
        actor.ColliderHandlerEnabled = false;
        actor.Position = new Vector3(distance, y, y) + m_ActorTransform.position;
        actor.ColliderHandlerEnabled = true;
        actor.IdeaStateType = IdeaStateType.BattleActor;
        actor.Scale = EnemyExcursionDistanceX;
        actor.ViewRangeHandler.Enabled = false;
        SetActorVisible(actor, true);
        // The id was just added or already present, so the count is at least one and the parser
        // registers for fixed updates.
        if (m_Config.InBattleFighters.Count > 0)
            UpdateManager.Instance.AddHandler(this);
    }

    /// <summary>
    /// Acts only on ids on the stage: puts the unit back on the map at a valid road tile near the
    /// entry position and drops it from other units' view ranges.
    /// </summary>
    public virtual void ActorExit(long id, bool isDead)
    {
        if (m_Config.InBattleFighters.ContainsKey(id))
        {
            m_Config.InBattleFighters.Remove(id);
            IUnit actor = MapManager.Instance.GetUnit(id);
            actor.Scale = 0.15f;
            MapManager.Instance.AddUnit(actor, true);
            Vector2Int isoPos = MapManager.Instance.GetNearValidRoadIsoPosition(Config.EntryIsoPosition, false);
            actor.ColliderHandlerEnabled = false;
            actor.Position = MapManager.Instance.GetWorldPosition(isoPos);
            MapManager.Instance.RemoveUnitFromOtherRange(actor);
            // A dead unit is left with its collider handler disabled.
            if (!isDead)
                actor.ColliderHandlerEnabled = true;

            // The last fighter out unregisters fixed updates, pairing with the registration in
            // ActorEntry.
            if (m_Config.InBattleFighters.Count <= 0)
                UpdateManager.Instance.RemoveHandler(this);
            if (isDead)
                SetFriendDead(id);
        }
    }

    public void ActorRallyDone(long id)
    {
        if (!m_Config.RallyFighters.Contains(id))
            m_Config.RallyFighters.Add(id);
    }

    public bool IsRallyDone()
    {
        // Compares counts only; ActorRallyDone keeps RallyFighters free of duplicate ids.
        return m_Config.RallyFighters.Count == m_Config.Fighters.Count;
    }

    /// <summary>
    /// Drops the id from all three lists; removing the last team member cancels the battle.
    /// </summary>
    public void RemoveActor(long id)
    {
        if (m_Config.InBattleFighters.ContainsKey(id))
            m_Config.InBattleFighters.Remove(id);
        if (m_Config.RallyFighters.Contains(id))
            m_Config.RallyFighters.Remove(id);
        if (m_Config.Fighters.Contains(id))
        {
            m_Config.Fighters.Remove(id);
            if (m_Config.Fighters.Count <= 0)
                BattleCancel();
        }
    }

    /// <summary>
    /// Sends every team member home: those still on the stage leave the entry building and exit
    /// alive, and units in battle state, or alive and outside any building, get the Reset state.
    /// RallyFighters is left as is.
    /// </summary>
    public virtual void Repatriate()
    {
        for (int i = m_Config.Fighters.Count, j = 0; j < i; j++)
        {
            long id = m_Config.Fighters[j];
            RiskerActor actor = MapManager.Instance.GetUnit<RiskerActor>(id);
            actor.BattleIndex = 0;
            if (IsFighting(id))
            {
                var isoPos = m_Config.EntryIsoPosition;
                var build = BuildModel.Instance.GetBuild(isoPos);
                if (build != null)
                    build.Exit(id);
                ActorExit(id, false);
            }
            if (actor.IdeaStateType == IdeaStateType.BattleActor || (actor.EntryBuildId <= 0 && !actor.IsDead))
            {
                actor.IdeaStateType = IdeaStateType.Reset;
            }
        }
        // Both lists are cleared only after the loop, because IsFighting reads InBattleFighters
        // during it.
        m_Config.Fighters.Clear();
        m_Config.InBattleFighters.Clear();
    }

    /// <summary>
    /// Only an empty team is refilled; if any member remains, the call does nothing.
    /// </summary>
    public void ReMakeTeam(List<long> menbers)
    {
        if (m_Config.Fighters.Count > 0)
            return;
        m_Config.Fighters.AddRange(menbers);
        InitActors();
    }

    /// <summary>
    /// Does nothing while enemies remain. Otherwise it spawns the enemies of Events[0], or
    /// dispatches victory when no events are left.
    /// </summary>
    void RefreshEvents()
    {
        if (m_EnemyStore.Count <= 0)
        {
            if (m_Config.Events.Count > 0)
            {
                // When only one event is left, a boss-discovery line is logged.
                if (m_Config.Events.Count == 1)
                {
                    string info = LaMgr.GetLa("Behaviour_BossDiscover");
                    AddLog(info);
                }
                BattleEventVo vo = m_Config.Events[0];
                // The keys are copied because the loop rewrites dictionary values, which would
                // break a live enumerator.
                var infights = m_Config.InBattleFighters.Keys.ToList();
                for (int i = 0; i < infights.Count; i++)
                {
                    var allActors = infights[i];
                    m_Config.InBattleFighters[allActors] = vo.Distance + ActorEntryX;
                }
                for (int i = vo.Enemies.Count, j = 0; j < i; j++)
                {
                    EnemyVo enemy = vo.Enemies[j];
                    // Enemies with no hp left are not spawned again.
                    if (enemy.ProVo.Hp > 0)
                    {
                        BattleEnemyActor actor = PoolManager.Instance.Impl<BattleEnemyActor>();
                        // The spawn position is set on the enemy data before Init, which reads it.
                        enemy.Position = GetEnemyBornPosition();
                        actor.Init(enemy);
                        m_EnemyStore.Add(actor.Id, actor);
                        MapManager.Instance.AddUnit(actor, true);
                        actor.DisplayObject.transform.SetParent(m_ActorTransform);
                        actor.BattleIndex = m_Config.Index;
                        actor.FreeActor();
                    }
                }
                ShareViewRangeHandler(m_EnemyStore);
            }
            else
            {
                BattleVictory();
            }
        }
    }


    void ShareViewRangeHandler(Dictionary<long, BattleEnemyActor> store)
    {
        // Only groups of two or more share view ranges; each enemy receives the whole list, itself
        // included.
        if (store.Values.Count > 1)
        {
            List<IUnit> group2actors = store.Values.ToList<IUnit>();
            for (int i = group2actors.Count, j = 0; j < i; j++)
                group2actors[j].ViewRangeHandler.AddShareRangeActor(group2actors);
        }
    }

    /// <summary>
    /// x is random in [Distance, Distance + count × 0.3]; with 4 enemies at distance 30 they spread
    /// over 30–31.2. Returns zero when there is no config or no event.
    /// </summary>
    public Vector3 GetEnemyBornPosition()
    {
        if (m_Config != null && m_Config.Events.Count > 0)
        {
            var vo = m_Config.Events[0];
            var y = RandomUtils.GetRandom(ActorMinY, ActorMaxY);
            var maxXOffset = vo.Enemies.Count * EnemyExcursionDistanceX;
            var xOffset = RandomUtils.GetRandom(0f, maxXOffset);
            return new Vector3(vo.Distance + xOffset, y, y) + m_ActorTransform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Returns the first enemy the dictionary enumerates, so which enemy comes back is not fixed.
    /// </summary>
    public BattleEnemyActor GetAnyValidEnemy()
    {
        if (m_EnemyStore.Count > 0)
        {
            BattleEnemyActor rst = null;
            var enemies = m_EnemyStore.GetEnumerator();
            while (enemies.MoveNext())
            {
                rst = enemies.Current.Value;
                break;
            }
            enemies.Dispose();
            return rst;
        }
        return null;
    }

    public virtual void SetEnemyDead(long id)
    {
        // Unknown or already-removed ids are ignored, so a repeated death report does not increase
        // Killed twice.
        if (m_EnemyStore.ContainsKey(id))
        {
            BattleEnemyActor actor = m_EnemyStore[id];
            m_EnemyStore.Remove(id);
            m_Config.Killed++;
            Model<UserModel, UserModelEventType>.Instance.AddKillEnemyLog(1);
            MapManager.Instance.RemoveUnit(actor, false);
            actor.PlayDeadThenRecover();
            DispatchEvent(BattleEventType.ProgressUpdate, null);
            if (m_EnemyStore.Count <= 0)
            {
                // Events[0] is still the event whose enemies were just cleared.
                var currentVo = m_Config.Events[0];
                if (currentVo.BoxReward > 0)
                {
                    RewardConfigLO configLo = RewardConfigLO.Get(currentVo.BoxReward);
                    if (configLo != null)
                    {
                        RewardList rewardList = RewardModel.Instance.GetRewardList(configLo, 1f);
                        if (rewardList != null)
                        {
                            string itemsDesc = rewardList.GetDesc(",");
                            itemsDesc = ColorUtils.SetTextColor(itemsDesc, "#FFFF00");
                            string info = LaMgr.GetLa("Behaviour_GetTreasure");
                            info = StringUtils.ReplaceStr(info, "%reward%", itemsDesc);
                            AddLog(info);
                            // The reward is written to every team member, whether or not it is on
                            // the stage.
                            rewardList.WriteIn(m_Config.Fighters, 1, false, true);
                        }
                    }
                }
                // Removing the event first lets RefreshEvents spawn the next one, or declare
                // victory if this was the last.
                m_Config.Events.RemoveAt(0);
                RefreshEvents();
            }
        }
    }

    /// <summary>
    /// Float division: 3 killed of 12 gives 0.25; a MaxEnemy of zero yields infinity, or NaN when
    /// Killed is also zero.
    /// </summary>
    public float Progress => (float)m_Config.Killed / m_Config.MaxEnemy;

    /// <summary>
    /// Returns on the first living member found; members with no unit on the map do not prevent
    /// failure, and an empty team fails at once.
    /// </summary>
    public virtual void SetFriendDead(long id)
    {
        // 队伍全部倒下，战斗失败
        for (int i = m_Config.Fighters.Count, j = 0; j < i; j++)
        {
            IUnit actor = MapManager.Instance.GetUnit(m_Config.Fighters[j]);
            if (actor != null && !actor.IsDead)
                return;
        }
        BattleFail();
    }

    public virtual int RemainEventAmount => m_Config.Events.Count;

    /// <summary>
    /// Broader than IsFighting: counts team members that are not yet on the stage.
    /// </summary>
    public virtual bool HasFighter(long id)
    {
        if (m_Config.Fighters.Contains(id))
            return true;
        if (m_EnemyStore.ContainsKey(id))
            return true;
        return false;
    }

    public virtual bool IsFighting(long id)
    {
        if (m_Config.InBattleFighters.ContainsKey(id))
            return true;
        if (m_EnemyStore.ContainsKey(id))
            return true;
        return false;
    }

    protected virtual void FillTiles(Transform parent)
    {
        ClearTiles();
        if (m_Root == null)
        {
            m_Root = new GameObject().transform;
            m_Root.SetParent(parent);
        }
        // Stages are stacked by index at 5 units apart, so index 2 sits at y = -10.
        m_Root.localPosition = new Vector3(0, -5 * m_Config.Index, 0);
        m_Root.gameObject.name = "BattleStage:" + m_Config.Index;
        if (m_ActorTransform == null)
        {
            m_ActorTransform = new GameObject().transform;
            m_ActorTransform.SetParent(m_Root);
            m_ActorTransform.localPosition = Vector3.zero;
            m_ActorTransform.gameObject.name = "Actors";
        }

        if (m_TileTransform == null)
        {
            m_TileTransform = new GameObject().transform;
            m_TileTransform.SetParent(m_Root);
            m_TileTransform.localPosition = new Vector3(0, 0, 5);
            m_TileTransform.gameObject.name = "Tiles";
        }

        // Rounding up makes the tiles cover the whole distance.
        int tileAmount = Mathf.CeilToInt(m_Config.Distance / TileWidth);

        for (int i = 0; i < tileAmount; i++)
        {
            SpriteRenderer tile = GetTileRender(i);
            tile.gameObject.SetActive(true);
            tile.transform.SetParent(m_TileTransform);
            tile.transform.localPosition = new Vector3(i * TileWidth, 0, 5);
            // Same layer that SetActorVisible uses for visible actors.
            tile.gameObject.layer = 10;
            Sprite sprite = GameResMgr.Instance.GetSprite(m_Config.MapTileName, TextureSubFolderName.BattleStages);
            tile.sprite = sprite;
        }
    }

    protected virtual void ClearTiles()
    {
        for (int i = m_Tiles.Count, j = 0; j < i; j++)
        {
            var tile = m_Tiles[j];
            tile.gameObject.SetActive(false);
            tile.gameObject.transform.SetParent(GameResMgr.Instance.CacheTransform);
        }
    }

    protected virtual SpriteRenderer GetTileRender(int index)
    {
        // Grows the pool until the index exists, naming each new tile by its position in the pool.
        while (index >= m_Tiles.Count)
        {
            SpriteRenderer spr = new GameObject().AddComponent<SpriteRenderer>();
            spr.name = "Tile_" + m_Tiles.Count;
            m_Tiles.Add(spr);
        }
        return m_Tiles[index];
    }

    public virtual float Distance => m_Config.Distance;


    /// <summary>
    /// Writes each stage fighter's WorkProgress as x / Distance clamped to 0–1, and targets the
    /// camera on the largest local x among them.
    /// </summary>
    public virtual void OnFixedUpdate(float deltaTime)
    {
        var camMinX = CameraOffsetMinX;
        float camMaxX = m_Config.Distance - camMinX;
        // Starting value of -999, so the first fighter's x replaces it.
        float camX = 999 * -1;
        if (m_Config.InBattleFighters.Count > 0)
        {
            var infights = m_Config.InBattleFighters.GetEnumerator();
            while (infights.MoveNext())
            {
                IActor fighter = MapManager.Instance.GetUnit<IActor>(infights.Current.Key);
                // Progress uses world x, while the camera target below uses local x.
                fighter.WorkProgress = Mathf.Clamp(fighter.Position.x / m_Config.Distance, 0, 1);
                if (camX < fighter.DisplayObject.transform.localPosition.x)
                    camX = fighter.DisplayObject.transform.localPosition.x;
            }
            infights.Dispose();
        }
        else
        {
            // With Distance 40 the camera range is 7.12–32.88; an empty stage or a lead fighter at
            // x 3 puts the camera at 7.12.
            camX = camMinX;
        }
        if (camX < camMinX)
            camX = camMinX;
        if (camX > camMaxX)
            camX = camMaxX;
        if (m_Camera != null)
            m_Camera.transform.localPosition = new Vector3(camX, 2.5f, CameraZ);
    }

    /// <summary>
    /// Focusing takes the shared battle camera, parents it under this stage root and snaps it at
    /// once through OnFixedUpdate(0).
    /// </summary>
    public bool IsFocus { get { return m_IsFocus; } set {
            m_IsFocus = value;
            if (m_IsFocus)
            {
                m_Camera = BattleModel.Instance.Camera;
                m_Camera.transform.SetParent(m_Root);
                OnFixedUpdate(0);
            }
            else
            {
                // Only the reference is dropped; the camera keeps its current parent and position.
                m_Camera = null;
            }
    } }

    public BattleConfigVo Config => m_Config;

    public virtual void BattleVictory()
    {
        DispatchEvent(BattleEventType.Finished, BattleResultType.Victory);
    }

    public virtual void BattleFail()
    {
        DispatchEvent(BattleEventType.Finished, BattleResultType.Fail);
    }

    public virtual void BattleCancel()
    {
        DispatchEvent(BattleEventType.Finished, BattleResultType.Cancel);
    }

    public void AddLog(string info)
    {
        m_Config.Logs.Add(info);
        DispatchEvent(BattleEventType.LogUpdate, null);
    }

    public int Index => m_Config.Index;

    /// <summary>
    /// Visible actors go to layer 10, the same layer as the tiles, and hidden ones to 13; the layer
    /// is written only when it changes.
    /// </summary>
    protected virtual void SetActorVisible(IActor actor, bool visible)
    {
        if (visible)
        {
            if (actor.Layer != 10)
                actor.Layer = 10;
        }
        else
        {
            if (actor.Layer != 13)
                actor.Layer = 13;
        }
    }

    public virtual void Impl()
    {

    }

    /// <summary>
    /// Tears the stage down: tiles are pooled, listeners and focus are dropped, updates stop, the
    /// team is sent home, and any remaining enemies are locked and removed from the map.
    /// </summary>
    public virtual void Recover()
    {
        ClearTiles();
        ClearEventListener();
        IsFocus = false;
        UpdateManager.Instance.RemoveHandler(this);
        Repatriate();
        if (m_EnemyStore.Count > 0)
        {
            var enemies = m_EnemyStore.GetEnumerator();
            while (enemies.MoveNext())
            {
                enemies.Current.Value.LockActor();
                MapManager.Instance.RemoveUnit(enemies.Current.Value, true);
            }
            enemies.Dispose();
            m_EnemyStore.Clear();
        }
    }
}
