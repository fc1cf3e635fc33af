/*
 * Runs one configured idea as an ordered chain of behaviour parsers that share one pooled
 * BehaviourVo, and reports the outcome through IdeaUpdateEventType events. Init builds the chain
 * from the idea config and subscribes to the actor's event for ProType, turning its changes into
 * Update events. Execute starts the first behaviour; each Complete advances to the next and the
 * last one fires Complete. A Break ends the chain with either a state change on the actor or a
 * Cancel event. A nature config set by UpdateNatureFix overrides priority, hit rate and the needs
 * value, and Recover returns behaviours and the vo to the pool.
 */
using System.Collections.Generic;

public class IdeaParser : EventListener<IdeaUpdateEventType>, IPoolInstance, System.IComparable<IdeaParser> {
    private IActor m_Actor;
    private Actor.IdeaParserConfigLO m_ParserLo;
    private Actor.IdeaConfigLO m_IdeaConfigLo;
    private Actor.NatureConfigLO m_NatureLo;
    private List<IBehaviourParser> m_BehaviourList = new List<IBehaviourParser>();
    private IBehaviourParser m_BehaviourParser;
    private int m_BehaviourProgress;
    private int m_BehaviourTotal;
    private BehaviourVo m_Vo;

    public void Init(IActor actor, Actor.IdeaParserConfigLO lo) {
        m_Actor = actor;
        m_ParserLo = lo;
        m_Vo = Singleton<PoolManager>.Instance.Impl<BehaviourVo>();
        InitBehaviourParsers();
    }

    /// 设置特殊场景想法
    public void UpdateNatureFix(Actor.NatureConfigLO value) {
        m_NatureLo = value;
    }

    public int Id {
        get { return m_ParserLo.id; }
    }

    public bool IsNeeds() {
        // The nature value, or 0 without a nature, is passed on to the condition check for the
        // configured actor property.
        int value = m_NatureLo != null ? m_NatureLo.Value : 0;
        return ActorProUtils.CheckProCondition(m_Actor, m_ParserLo.ProType, m_ParserLo, value);
    }
    
    public bool IsValid() {
        // All behaviours must be valid; an empty chain counts as valid.
        int total = m_BehaviourList.Count;
        if (total > 0) {
            for (int i = 0; i < total; i++) {
                if (!m_BehaviourList[i].IsValid()) {
                    return false;
                }
            }
        }
        return true;
    }
    
    private void InitBehaviourParsers() {
        // Builds only when the list is empty; Recover clears it, so a parser reused from the pool
        // rebuilds for its new config.
        if (m_BehaviourList.Count <= 0) {
            m_IdeaConfigLo = Actor.IdeaConfigLO.Get(m_ParserLo.Idea);
            if (m_IdeaConfigLo != null && m_IdeaConfigLo.Behaviours != null) {
                m_Vo.Id = m_IdeaConfigLo.id;
                m_BehaviourTotal = m_IdeaConfigLo.Behaviours.Count;
                for (int i = 0; i < m_BehaviourTotal; i++) {
                    IBehaviourParser parser = Singleton<BehaviourManager>.Instance.GetParser(m_IdeaConfigLo.Behaviours[i]);
                    // Every behaviour gets the same vo, so the job flags and next state set during
                    // the chain are read here after it ends.
                    parser.Init(m_Actor, m_Vo);
                    m_BehaviourList.Add(parser);
                    parser.AddEventListener(BehaviourEventType.Break, BehaviourBreakHandler);
                    parser.AddEventListener(BehaviourEventType.Complete, BehaviourCompleteHandler);
                }
                if (ProType != ActorProType.Null) {
                    m_Actor.AddEventListener(ProType, CareProUpdateHandler);
                }
            } else {
                Singleton<LogMgr>.Instance.LogError("想法不存在:", m_ParserLo.Idea);
            }
        }
    }

    /**
     * 随机命中规则
     * 1. 当几率为1时：必定命中，不进行random计算
     * 2. 当几率为0时：必不命中，不进行random计算
     * 3. 根据random种子后计算命中
     */
    public bool IsRandomHit() {
        float randomRate = m_ParserLo.Rate;
        if (m_NatureLo != null) {
            // A nature rate replaces the config rate, so a nature can force an idea on with 1 or
            // off with 0.
            randomRate = m_NatureLo.Rate;
        }
        if (randomRate >= 1) {
            // 必定命中
            return true;
        }

        if (randomRate <= 0) {
            // 必不命中
            return false;
        }
        return RandomUtils.GetRandomHit(randomRate);
    }

    /// 有关事件准则发生改变重新触发NPC想法
    private void CareProUpdateHandler(IEventListener<ActorProType> target, object args = null) {
        DispatchEvent(IdeaUpdateEventType.Update);
    }

    private void BehaviourBreakHandler(IEventListener<BehaviourEventType> target, object args = null) {
        // Work claims are released before the chain is wound up; progress -1 marks the chain as
        // broken for BehaviourComplete.
        ResetJobInfo(m_Vo);
        
        IBehaviourParser behaviour = target as IBehaviourParser;
        m_BehaviourProgress = -1;
        BehaviourComplete(behaviour);
    }

    private void BehaviourCompleteHandler(IEventListener<BehaviourEventType> target, object args = null) {
        BehaviourComplete(target as IBehaviourParser);
    }

    public void Execute() {
        // Assumes a built, non-empty chain: with no behaviours, indexing 0 throws
        // ArgumentOutOfRangeException.
        m_BehaviourProgress = 0;
        m_BehaviourParser = m_BehaviourList[m_BehaviourProgress];
        
        // 想法触发时头顶上冒出对应的表情
        if (m_IdeaConfigLo.TriggerFeelingType != ActorFeelingType.Null) {
            m_Actor.ThinkPop(m_IdeaConfigLo.TriggerFeelingType, 2, m_IdeaConfigLo.TriggerFeelCD);
        } else if (m_IdeaConfigLo.TriggerFeel != null) {
            m_Actor.ChatPop(LaMgr.GetLa(RandomUtils.GetRandomElm(m_IdeaConfigLo.TriggerFeel)), m_IdeaConfigLo.TriggerFeelCD);
        }
        m_BehaviourParser.Execute();
    }

    public void Stop() {
        // Progress -1 marks the chain as stopped; job claims are released and the vo is reset only
        // when a behaviour was running.
        m_BehaviourProgress = -1;
        if (m_BehaviourParser != null) {
            ResetJobInfo(m_Vo);
            m_Vo.Recover();
            m_BehaviourParser.Stop();
        }
    }

    private void BehaviourComplete(IBehaviourParser parser) {
        // The next state is read first because the vo is reset below on both ending paths.
        IdeaStateType ideaStateType = m_Vo.IdeaStateType;
        if (m_BehaviourProgress < 0) {
            ResetJobInfo(m_Vo);
            ClearPackages();
            m_Vo.Recover();
            m_BehaviourParser = null;
            // A broken chain with a next state switches the actor directly; without one, Cancel
            // lets the handler re-plan.
            if (ideaStateType != IdeaStateType.Null) {
                m_Actor.IdeaStateType = ideaStateType;
            } else {
                DispatchEvent(IdeaUpdateEventType.Cancel);
            }
            return;
        }
        
        m_BehaviourProgress++;
        // E.g. with 3 behaviours, completions move progress from 0 to 1 to 2, and the third
        // completion makes it 3 and ends the idea.
        if (m_BehaviourProgress >= m_BehaviourTotal) {
            ResetJobInfo(m_Vo);
            ClearPackages();
            m_Vo.Recover();
            m_BehaviourParser = null;
            if (ideaStateType != IdeaStateType.Null) {
                // The next state travels as the event argument; with none, the argument is omitted
                // and the handler reads it as Null.
                DispatchEvent(IdeaUpdateEventType.Complete, ideaStateType);
            } else {
                DispatchEvent(IdeaUpdateEventType.Complete);
            }
        } else {
            m_BehaviourParser = m_BehaviourList[m_BehaviourProgress];
            m_BehaviourParser.Execute();
        }
    }

    /// 终止工作行为
    private void ResetJobInfo(BehaviourVo vo) {
        if (vo != null) {
            if (vo.IsWork) {
                // Uses ToBuildId from the vo to find the building whose job this actor holds.
                BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
                if (build != null) {
                    build.AbandonJob(m_Actor.Id);
                }
            }

            if (vo.IsAid) {
                Model<JobModel, BaseModelEvent>.Instance.AbandonAidJob(m_Actor.Id);
            }
        }
    }

    /// 清除背包
    private void ClearPackages() {
        // Only Risker actors have their package cleared when an idea ends.
        if (m_Actor.UnitType == UnitType.Risker) {
            m_Actor.ClearPackage();
        }
    }
    
    /// 想法名称
    public string Idea {
        get { return m_ParserLo.Idea; }
    }

    /// 使用的人物属性
    public ActorProType ProType {
        get { return m_ParserLo.ProType; }
    }

    /// 优先级
    public int Priority {
        get {
            if (m_NatureLo != null) {
                return m_NatureLo.Priority;
            }
            return m_ParserLo.Priority;
        }
    }

    /// 是否强制
    public bool IsForce {
        get { return m_ParserLo.IsForce; }
    }

    /// 行为名称
    public string BehaviourName {
        get {
            if (m_BehaviourParser != null) {
                // Reports the runtime class name of the running behaviour.
                return m_BehaviourParser.GetType().Name;
            }
            return "";
        }
    }

    /// 行为描述
    public string BehaviourDesc {
        get {
            if (m_BehaviourParser != null) {
                return m_BehaviourParser.Desc;
            }
            return "";
        }
    }

    /// 想法数据
    public Actor.IdeaParserConfigLO IdeaParserLo {
        get { return m_ParserLo; }
    }
    
    /// 想法数据
    public Actor.IdeaConfigLO IdeaLo {
        get {
            return m_IdeaConfigLo;
        }
    }

    public int CompareTo(IdeaParser other) {
        // Ascending by Priority, so List.Sort puts lower values first.
        if (Priority > other.Priority) {
            return 1;
        }
        if (Priority < other.Priority) {
            return -1;
        }
        return 0;
    }
    
    private void ClearBehaviourList() {
        if (m_BehaviourList != null) {
            int total = m_BehaviourList.Count;
            for (int i = 0; i < total; i++) {
                Singleton<PoolManager>.Instance.Recover(m_BehaviourList[i] as IPoolInstance);
            }
            m_BehaviourList.Clear();
        }
    }
    
    /// 实现
    public void Impl() {
       
    }

    /// 回收
    public void Recover() {
        // Listeners are cleared first so the previous owner's handlers are dropped before reuse;
        // ProType is read before m_ParserLo is nulled, since it comes from that config.
        ClearEventListener();
        
        ClearBehaviourList();
        if (m_Vo != null) {
            Singleton<PoolManager>.Instance.Recover(m_Vo);
            m_Vo = null;
        }
        
        if (m_Actor != null) {
            if (ProType != ActorProType.Null) {
                m_Actor.RemoveEventListener(ProType, CareProUpdateHandler);
            }
            m_Actor = null;
        }
        
        m_ParserLo = null;
        m_IdeaConfigLo = null;
        m_NatureLo = null;
        m_BehaviourParser = null;
        m_BehaviourProgress = 0;
        m_BehaviourTotal = 0;
    }
}
