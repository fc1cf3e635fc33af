/*
 * Chooses and runs one idea at a time for an actor from a priority-sorted list of pooled
 * IdeaParser objects. ResetIdea rebuilds that list whenever the actor's IdeaStateType differs from
 * the cached one. Execute either starts the first idea that is needed, randomly hit and valid, or
 * lets a forced idea pre-empt the running one. Each parser reports back through events: Update
 * re-runs Execute with that parser, Cancel re-plans or switches the actor to the Reset state, and
 * Complete waits for reward and feeling pops on a timer before the next idea or state. Clear
 * returns the parsers to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class IdeaHandler {
    protected IActor m_Actor;

    protected IdeaParser m_CurrentIdeaParser;

    protected List<IdeaParser> m_IdeaParserList = new List<IdeaParser>();

    protected uint m_PopRewardTimerId;

    protected IdeaStateType m_IdeaStateType;

    /// 想法结束后的暂停等待时间（最好小于气泡演出的2秒）
    private const float PopRewardWaitTime = 0.3f;

    /// 想法心情的等待时间
    private const float FeelingWaitTime = 0.3f;

    /**
     * 初始化
     */
    public virtual void Init(IActor actor) {
        m_Actor = actor;
    }

    /**
     * 重置想法
     */
    public void ResetIdea() {
        if (m_Actor == null) {
            return;
        }
        // Rebuilding only on a change keeps repeated calls cheap; after Clear the cached state is
        // Null, so a rebuild happens unless the actor's state is also Null.
        if (m_Actor.IdeaStateType == m_IdeaStateType) {
            return;
        }
        m_IdeaStateType = m_Actor.IdeaStateType;
        
        // 清除当前行为
        ClearIdeaParsers();
            
        // 获取想法
        List<Actor.IdeaParserConfigLO> ideaList = m_Actor.GetIdeas();
        // Parsers are created from the actor's ideas first, then natures adjust or extend them,
        // and the whole list is sorted ascending by Priority at the end, so GetNewIdea tries lower
        // values first.
        if (ideaList != null) {
            int total = ideaList.Count;
            for (int i = 0; i < total; i++) {
                Actor.IdeaParserConfigLO lo = ideaList[i];
                IdeaParser idea = Singleton<PoolManager>.Instance.Impl<IdeaParser>();
                idea.Init(m_Actor, lo);
                
                idea.AddEventListener(IdeaUpdateEventType.Update, IdeaParserUpdateHandler);
                idea.AddEventListener(IdeaUpdateEventType.Cancel, IdeaParserCancelHandler);
                idea.AddEventListener(IdeaUpdateEventType.Complete, IdeaParserCompleteHandler);

                m_IdeaParserList.Add(idea);
            }
        }
                
        // 场景配置的NPC执行想法
        if (m_Actor.Natures != null && m_Actor.Natures.Count > 0) {
            for (int i = 0; i < m_Actor.Natures.Count; i++) {
                Actor.NatureConfigLO lo = m_Actor.Natures[i];
                switch (lo.Type) {
                    // 固定想法去触发器列表中找想法，无需判断状态
                    case NatureFixType.FixIdea:
                        // A fixed nature only overrides priority, hit rate and needs value on a
                        // parser already built from GetIdeas; if no parser has that id, the entry
                        // is skipped.
                        IdeaParser fixedIdea = GetParser(lo.IdeaParser);
                        if (fixedIdea == null) {
                            continue;
                        }
                        fixedIdea.UpdateNatureFix(lo);
                        break;
                    // 静态添加想法要判断状态
                    case NatureFixType.AddIdea:
                        IdeaParser idea = GetParser(lo.IdeaParser);
                        if (idea == null) {
                            Actor.IdeaParserConfigLO ideaParserLo = Actor.IdeaParserConfigLO.Get(lo.IdeaParser);
                            // The added idea joins the list only when its config's State list
                            // contains the actor's current state; otherwise the entry has no
                            // effect.
                            if (ideaParserLo.State != null && ideaParserLo.State.Contains(m_Actor.IdeaStateType)) {
                                idea = Singleton<PoolManager>.Instance.Impl<IdeaParser>();
                                idea.Init(m_Actor, ideaParserLo);
                                
                                idea.AddEventListener(IdeaUpdateEventType.Update, IdeaParserUpdateHandler);
                                idea.AddEventListener(IdeaUpdateEventType.Cancel, IdeaParserCancelHandler);
                                idea.AddEventListener(IdeaUpdateEventType.Complete, IdeaParserCompleteHandler);

                                m_IdeaParserList.Add(idea);
                            }
                        }
                        break;
                }
            }
        }

        // 想法排序
        m_IdeaParserList.Sort();
    }
    
    /**
     * 获得已知行为
     */
    private IdeaParser GetParser(int id) {
        if (m_IdeaParserList != null && m_IdeaParserList.Count > 0) {
            for (int i = 0; i < m_IdeaParserList.Count; i++) {
                if (m_IdeaParserList[i].Id == id) {
                    return m_IdeaParserList[i];
                }
            }
        }
        return null;
    }

    /// 清除可执行的想法
    private void ClearIdeaParsers() {
        m_CurrentIdeaParser = null;
        if (m_IdeaParserList.Count > 0) {
            for (int i = 0; i < m_IdeaParserList.Count; i++) {
                IdeaParser lv = m_IdeaParserList[i];
                lv.RemoveEventListener(IdeaUpdateEventType.Update, IdeaParserUpdateHandler);
                lv.RemoveEventListener(IdeaUpdateEventType.Cancel, IdeaParserCancelHandler);
                lv.RemoveEventListener(IdeaUpdateEventType.Complete, IdeaParserCompleteHandler);

                Singleton<PoolManager>.Instance.Recover(lv);
            }
            m_IdeaParserList.Clear();
        }
    }

    /// 执行想法
    public virtual void Execute(IdeaParser parser = null) {
        // A parser argument comes from an Update event. While another idea runs, the new one
        // replaces it only when the running idea can break and the new one is forced, has a
        // strictly smaller Priority value, is needed and is valid; e.g. with the running idea at
        // 5, a forced idea at 3 pre-empts it and one at 5 does not. In every other such case the
        // call does nothing.
        if (m_CurrentIdeaParser != null && parser != null && m_CurrentIdeaParser != parser) {
            if (m_CurrentIdeaParser.IdeaParserLo.CanBreak && parser.IsForce && parser.Priority < m_CurrentIdeaParser.Priority && 
                parser.IsNeeds() && parser.IsValid()) {
                m_CurrentIdeaParser.Stop();
                
                m_CurrentIdeaParser = parser;
                m_CurrentIdeaParser.Execute();

                if (m_Actor != null) {
                    m_Actor.DispatchEvent(ActorProType.UpdateBehavior, null);
                }
                
                return;
            }
            
            return;
        }
        
        // With no running idea, any parser argument is ignored and the best idea is picked from
        // the list, and UpdateBehavior is dispatched whether or not one was found. When the
        // argument is the running idea itself, nothing happens.
        if (m_CurrentIdeaParser == null) {
            m_CurrentIdeaParser = GetNewIdea();
            if (m_CurrentIdeaParser != null) {
                m_CurrentIdeaParser.Execute();
                if (m_Actor != null) {
                    m_Actor.DispatchEvent(ActorProType.UpdateBehavior, null);
                }
            } else {
                m_Actor.DispatchEvent(ActorProType.UpdateBehavior, null);
            }
        }
    }

    /// 停止想法
    public virtual void Stop() {
        if (m_CurrentIdeaParser != null) {
            m_CurrentIdeaParser.Stop();
            m_CurrentIdeaParser = null;
        }
    }
    
    protected void IdeaParserUpdateHandler(IEventListener<IdeaUpdateEventType> target, object args = null) {
        Execute(target as IdeaParser);
    }
    
    protected void IdeaParserCancelHandler(IEventListener<IdeaUpdateEventType> target, object args = null) {
        // 当前想法执行失败判断（人物偏离导航点）
        m_CurrentIdeaParser = null;
        // The actor counts as off the road when the nearest valid road cell differs from its own
        // cell; the idea is then stopped and the Reset state is set instead of re-planning.
        Vector2Int iso = Singleton<MapManager>.Instance.GetNearValidRoadIsoPosition(m_Actor.IsoPosition, false);
        if (VectorUtils.Distance(m_Actor.IsoPosition, iso) > 0f) {
            Stop();
            m_Actor.IdeaStateType = IdeaStateType.Reset;
            return;
        }
        Execute();
    }

    protected void IdeaParserCompleteHandler(IEventListener<IdeaUpdateEventType> target, object args) {
        IdeaParser idea = target as IdeaParser;
        IdeaStateType ideaStateType = args != null ? (IdeaStateType)args : IdeaStateType.Null;
        // Cancels a follow-up still pending from an earlier completion, so only the latest one
        // fires.
        ClearPopRewardTimer();
        // Wait time is 0.3 for each unit that PopRewardLogs returns, plus 0.3 when the idea has
        // good-feeling lines; e.g. 2 and a FeelGood list give 0.9, while 0 and no FeelGood run the
        // follow-up immediately.
        float waitTime = m_Actor.PopRewardLogs() * PopRewardWaitTime;
        if (idea.IdeaLo.FeelGood != null && idea.IdeaLo.FeelGood.Count > 0) {
            waitTime += (idea.IdeaLo.FeelGood != null && idea.IdeaLo.FeelGood.Count > 0 ? FeelingWaitTime : 0);
            if (idea.IdeaLo.GoodFeelingType != ActorFeelingType.Null) {
                m_Actor.ThinkPop(idea.IdeaLo.GoodFeelingType, 2f, idea.IdeaLo.FeelGoodCD);
            } else if (idea.IdeaLo.FeelGood != null) {
                m_Actor.ChatPop(LaMgr.GetLa(RandomUtils.GetRandomElm(idea.IdeaLo.FeelGood)), idea.IdeaLo.FeelGoodCD);
            }
        }
        if (waitTime > 0) {
            m_PopRewardTimerId = Singleton<TimerHeap>.Instance.CallLater(waitTime, PopRewardCompleteHandler, ideaStateType);
        } else {
            PopRewardCompleteHandler(ideaStateType);
        }
    }

    private void ClearPopRewardTimer() {
        if (m_PopRewardTimerId > 0) {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_PopRewardTimerId);
            m_PopRewardTimerId = 0;
        }
    }

    private void PopRewardCompleteHandler(IdeaStateType nextIdeaStateType) {
        m_PopRewardTimerId = 0;
        m_CurrentIdeaParser = null;
        // A state passed on by the finished idea takes precedence over choosing a new idea; with
        // no state, Execute picks the next idea, because the current reference was just cleared.
        if (nextIdeaStateType != IdeaStateType.Null) {
            m_Actor.IdeaStateType = nextIdeaStateType;
        } else {
            Execute();
        }
    }
    
    protected virtual IdeaParser GetNewIdea() {
        int total = m_IdeaParserList.Count;
        // Walks the sorted list and returns the first idea that is needed, passes its random roll
        // and is valid. A needed, hit but invalid idea shows its bad-feeling pop and the search
        // goes on, so one call can show several pops.
        for (int i = 0; i < total; i++) {
            IdeaParser lv = m_IdeaParserList[i];
            if (lv.IsNeeds()) {
                if (lv.IsRandomHit()) {
                    if (!lv.IsValid()) {
                        if (lv.IdeaLo.BadFeelingType != ActorFeelingType.Null) {
                            m_Actor.ThinkPop(lv.IdeaLo.BadFeelingType, 2f, lv.IdeaLo.FeelBadCD);
                        } else if (lv.IdeaLo.FeelBad != null) {
                            m_Actor.ChatPop(LaMgr.GetLa(RandomUtils.GetRandomElm(lv.IdeaLo.FeelBad)), lv.IdeaLo.FeelBadCD);
                        }
                    } else {
                        return lv;
                    }
                }
            }
        }
        return null;
    }
        
    /// 获得当前想法
    public string Idea {
        get {
            if (m_CurrentIdeaParser != null) {
                return m_CurrentIdeaParser.Idea;
            }
            return "";
        }
    }
    
    /// 模组名
    public string BehaviourName {
        get {
            if (m_CurrentIdeaParser != null) {
                return m_CurrentIdeaParser.BehaviourName;
            }
            // With no running idea, both name and description fall back to the localized idle
            // text.
            return LaMgr.GetLa("Behaviour_Idle");
        }
    }
    
    /// 模组描述
    public string BehaviourDesc {
        get {
            if (m_CurrentIdeaParser != null) {
                return m_CurrentIdeaParser.BehaviourDesc;
            }
            return LaMgr.GetLa("Behaviour_Idle");
        }
    }
    
    /**
     * 销毁
     */
    public virtual void Clear() {
        // The timer is removed first so a pending follow-up cannot fire on a cleared handler;
        // resetting the cached state makes the next ResetIdea rebuild.
        ClearPopRewardTimer();
        ClearIdeaParsers();
        m_Actor = null;
        m_IdeaStateType = IdeaStateType.Null;
    }
}
