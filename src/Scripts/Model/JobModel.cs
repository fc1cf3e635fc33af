/*
 * Tracks which buildings offer each kind of job and pairs fallen actors with actors who help them.
 * m_JobStore lists buildings per job type, and GetValidJobFrom picks the one nearest an actor's
 * home that has an open job. m_AidRelationDic maps a fallen actor's id to its helper's id, with 0
 * meaning nobody yet. AddFallDown inserts a 0 entry, TakeAidJob claims a waiting entry,
 * AbandonAidJob resets a claim to 0 and RemoveFallDown drops the entry. Parsers for each job type
 * are obtained from the pool by their registered type.
 */
using UnityEngine;
using System.Collections.Generic;

public class JobModel : Model<JobModel, BaseModelEvent>
{
    /// <summary>
    /// Created by InitModelCacheData and never cleared, so GetParser needs that call first.
    /// </summary>
    private Dictionary<JobType, System.Type> m_Parsers;
    private Dictionary<JobType, List<BuildProxy>> m_JobStore = new Dictionary<JobType, List<BuildProxy>>();
    /// <summary>
    /// Key: fallen actor id. Value: id of the actor that took the aid job, or 0 while waiting.
    /// </summary>
    private Dictionary<long, long> m_AidRelationDic = new Dictionary<long, long>();
    private List<BuildProxy> m_TempBuilds = new List<BuildProxy>();

    public override string ModelName { get { return "JobModel"; } }

    public override void InitModelCacheData()
    {
        if (m_Parsers == null)
        {
            m_Parsers = new Dictionary<JobType, System.Type>();
            m_Parsers.Add(JobType.Produce, typeof(ProduceJobParser));
            m_Parsers.Add(JobType.Visitor, typeof(VisitorJobParser));
            m_Parsers.Add(JobType.Cave, typeof(CaveJobParser));
        }
    }

    public void AddFallDown(long id)
    {
        // If the fallen actor was itself aiding someone, that victim goes back to waiting before
        // the new entry is added.
        AbandonAidJob(id);

        // A repeat call for an actor already listed does nothing more, so FallDown is raised once
        // per fall.
        if (!m_AidRelationDic.ContainsKey(id))
        {
            m_AidRelationDic.Add(id, 0);

            var risker = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(id);
            if (risker != null)
            {
                risker.StopCarryActor(true);
            }

            // 触发角色倒地事件
            List<long> menResidentGuids = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
            if (menResidentGuids != null && menResidentGuids.Count > 0)
            {
                for (int i = 0, ii = menResidentGuids.Count; i < ii; i++)
                {
                    var witness = Singleton<MapManager>.Instance.GetUnit<IActor>(menResidentGuids[i]);
                    // Ids with no unit on the map are skipped; every unit found must implement
                    // IEventListener<ActorProType>, or the cast below throws.
                    if (witness != null)
                    {
                        ((IEventListener<ActorProType>)witness).DispatchEvent(ActorProType.FallDown);
                    }
                }
            }
        }
    }

    public void RemoveFallDown(long id)
    {
        if (m_AidRelationDic.ContainsKey(id))
        {
            m_AidRelationDic.Remove(id);
        }
    }

    /// <summary>
    /// True when id appears as a value, meaning it holds an aid job.
    /// </summary>
    public bool IsAiding(long id)
    {
        var it = m_AidRelationDic.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when the fallen actor has been claimed by a helper.
    /// </summary>
    public bool IsAided(long id)
    {
        return m_AidRelationDic.ContainsKey(id) && m_AidRelationDic[id] > 0;
    }

    /// <summary>
    /// Any entry still at 0 is an unclaimed aid job.
    /// </summary>
    public bool HasAidJob()
    {
        var it = m_AidRelationDic.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value <= 0)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsNeedAid(long id)
    {
        // Only listed fallen actors are checked, and only a unit whose IsDead is set counts.
        if (m_AidRelationDic.ContainsKey(id))
        {
            var unit = Singleton<MapManager>.Instance.GetUnit(id);
            if (unit != null && unit.IsDead)
            {
                return true;
            }
        }

        return false;
    }

    public long TakeAidJob(long id)
    {
        long searchedId = 0;

        var it = m_AidRelationDic.GetEnumerator();
        while (it.MoveNext())
        {
            // Takes the first waiting entry, in dictionary order, for which both units exist and
            // MapManager finds a path between their positions; entries without a path are passed
            // over.
            if (it.Current.Value <= 0)
            {
                searchedId = it.Current.Key;

                if (searchedId > 0)
                {
                    var owner = Singleton<MapManager>.Instance.GetUnit(id);
                    var aider = Singleton<MapManager>.Instance.GetUnit(searchedId);

                    if (owner != null && aider != null && Singleton<MapManager>.Instance.FindPath(owner.Position, aider.Position, true, true, true) != null)
                    {
                        // Returns straight after the write, so the enumerator is never advanced
                        // after the dictionary has changed.
                        m_AidRelationDic[searchedId] = id;
                        return searchedId;
                    }
                }
            }
        }

        return 0;
    }

    public List<long> GetFallDownActors()
    {
        List<long> list = null;

        var it = m_AidRelationDic.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value <= 0)
            {
                if (list == null) list = new List<long>();
                list.Add(it.Current.Key);
            }
        }

        return list;
    }

    public void AbandonAidJob(long id)
    {
        long searchedId = 0;

        // Finds the entry this actor is aiding, and the break exits before the write for the same
        // reason. When none is found, searchedId stays 0 and an entry is changed only if a key of
        // 0 exists.
        var it = m_AidRelationDic.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.Value == id)
            {
                searchedId = it.Current.Key;
                break;
            }
        }

        if (m_AidRelationDic.ContainsKey(searchedId))
        {
            var owner = Singleton<MapManager>.Instance.GetUnit(id);
            m_AidRelationDic[searchedId] = 0;
        }
    }

    public IJobParser GetParser(JobType type)
    {
        if (m_Parsers.ContainsKey(type))
        {
            var parserType = m_Parsers[type];
            // The pool supplies an instance of the registered parser type; an unregistered type,
            // or an instance that is not an IJobParser, yields null.
            return Singleton<PoolManager>.Instance.Impl(parserType) as IJobParser;
        }

        return null;
    }

    public void AddJobCache(JobType type, BuildProxy proxy)
    {
        if (!m_JobStore.ContainsKey(type))
        {
            m_JobStore.Add(type, new List<BuildProxy>());
        }

        List<BuildProxy> list = m_JobStore[type];
        // Only a newly added building makes MapManager refresh the AI of risker and visitor units.
        if (!list.Contains(proxy))
        {
            list.Add(proxy);
            Singleton<MapManager>.Instance.UpdateActorAi(UnitType.Risker, UnitType.Visitor);
        }
    }

    public void RemoveJobCache(JobType type, BuildProxy proxy)
    {
        if (m_JobStore.ContainsKey(type))
        {
            List<BuildProxy> list = m_JobStore[type];
            if (list.Contains(proxy))
            {
                list.Remove(proxy);
            }
        }
    }

    public bool HasJobCache(JobType type, BuildProxy proxy)
    {
        return m_JobStore.ContainsKey(type) && m_JobStore[type].Contains(proxy);
    }

    public bool HasAnyJob(JobType type)
    {
        return m_JobStore.ContainsKey(type) && m_JobStore[type].Count > 0;
    }

    public BuildProxy GetValidJobFrom(JobType type, ResidentActor actor)
    {
        if (actor.Home <= 0) return null;//风险者无家返回null

        BuildProxy curProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.Home);
        if (curProxy == null) return null;

        if (m_JobStore.ContainsKey(type))
        {
            List<BuildProxy> list = m_JobStore[type];
            if (list.Count > 0)
            {
                m_TempBuilds.Clear();

                for (int i = 0, iMax = list.Count; i < iMax; i++)
                {
                    BuildProxy proxy = list[i];
                    if (actor.IsValidWorkRect(proxy) && proxy.HasAnyValidJob(actor.Id))
                    {
                        // Distance is Manhattan distance between the candidate building and the
                        // actor's home, not the actor's position. Example: home at (2, 3) and
                        // building at (5, 1) give 3 + 2 = 5. It is stored in PathDistance before
                        // Sort, and the first element under BuildProxy's ordering is returned.
                        float distance = VectorUtils.Manhattan(proxy.IsoPosition, curProxy.IsoPosition);
                        proxy.PathDistance = distance;
                        m_TempBuilds.Add(proxy);
                    }
                }

                if (m_TempBuilds.Count > 0)
                {
                    m_TempBuilds.Sort();
                    return m_TempBuilds[0];
                }
            }
        }



        return null;
    }

    public override void SaveCacheData()
    {
    }

    public override void ClearCacheData()
    {
        // m_Parsers is kept, since it holds fixed type registrations rather than session state.
        m_JobStore.Clear();
        m_AidRelationDic.Clear();
        base.ClearCacheData();
    }
}
