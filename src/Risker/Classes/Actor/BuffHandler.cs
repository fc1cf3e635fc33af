/*
 * Watches one actor and grants or strips buffs according to BuffConfigLO rules. Init subscribes to
 * the actor's five survival property events and to the model-wide friend-death event. Each event
 * calls Check with its BuffEventType; Check collects the matching configs, asks each one's parser,
 * and adds a buff while the stack count stays under the cap. Clear runs from both Init and Recover
 * and unsubscribes everything, so a pooled handler never keeps listeners from its previous actor.
 */
using System.Collections.Generic;

/// <summary>
/// 角色Buff触发器：属性变化或同伴死亡时按BuffConfigLO的条件添加/移除Buff
/// </summary>
public class BuffHandler : IPoolInstance
{
    private static readonly ActorProType[] CareProTypes = { ActorProType.Energy, ActorProType.Health, ActorProType.Satiation, ActorProType.Recreation, ActorProType.Happiness };

    private BaseActor m_Actor;

    public void Init(BaseActor actor)
    {
        Clear();
        m_Actor = actor;
        for (int i = 0; i < CareProTypes.Length; i++)
        {
            m_Actor.AddEventListener(CareProTypes[i], ProUpdateHandler);
        }
        Model<RiskerModel, RiskerModelEvent>.Instance.AddEventListener(RiskerModelEvent.AnyFirendDie, FriendDieHandler);
    }

    private void ProUpdateHandler(IEventListener<ActorProType> target, object args)
    {
        Check(BuffEventType.ProUpdate, null);
    }

    private void FriendDieHandler(IEventListener<RiskerModelEvent> target, object args)
    {
        Check(BuffEventType.AnyFriendDie, RiskerModelEvent.AnyFirendDie);
    }

    private void Check(BuffEventType eventType, object args)
    {
        if (m_Actor == null || Actor.BuffConfigLO.Dictionary == null) return;
        var e = Actor.BuffConfigLO.Dictionary.GetEnumerator();
        var los = new List<Actor.BuffConfigLO>();
        while (e.MoveNext())
        {
            if (e.Current.Value.EventType == eventType) los.Add(e.Current.Value);
        }
        e.Dispose();
        for (int i = 0; i < los.Count; i++)
        {
            var lo = los[i];
            var parser = Singleton<ActorProParserManager>.Instance.GetBuffEventParser(lo.ParserType);
            if (parser == null) continue;
            bool trigger = parser.IsTrigger(m_Actor, lo, args);
            // The stack cap is at least 1, so Overlay 0 or below still allows one instance. With
            // Overlay 3 and three stacks already present, no new buff is added.
            if (trigger && m_Actor.GetBuffOverly(lo.id) < UnityEngine.Mathf.Max(1, lo.Overlay))
            {
                var vo = new BuffVo();
                // The instance id comes from SystemModel.GetId with the Buff key, and BaseId links
                // the buff back to its config.
                vo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId("Buff");
                vo.BaseId = lo.id;
                m_Actor.AddBuff(vo);
            }
            else if (!trigger && eventType == BuffEventType.ProUpdate && lo.Time <= 0 && m_Actor.HasBuffBaseId(lo.id))
            {
                // 条件消失后移除常驻Buff
                m_Actor.RemoveAllBuffFromBaseId(lo.id);
            }
        }
    }

    private void Clear()
    {
        if (m_Actor != null)
        {
            for (int i = 0; i < CareProTypes.Length; i++)
            {
                m_Actor.RemoveEventListener(CareProTypes[i], ProUpdateHandler);
            }
            Model<RiskerModel, RiskerModelEvent>.Instance.RemoveEventListener(RiskerModelEvent.AnyFirendDie, FriendDieHandler);
            m_Actor = null;
        }
    }

    public void Impl() { }

    public void Recover()
    {
        Clear();
    }
}
