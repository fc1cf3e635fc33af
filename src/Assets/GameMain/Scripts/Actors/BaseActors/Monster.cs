/*
 * Gives every monster its ranged-or-melee attack. When the attack trigger fires with a target id,
 * the target is looked up on the map and skipped if it is missing or dead. If the skin has a
 * bullet prefab, a bullet is taken from BattleManager and fired from the shoot point; otherwise
 * BattleManager applies damage directly.
 */
using UnityEngine;

public abstract class Monster : BaseActor
{
    protected override void AttackTriggerHandler(object[] args)
    {
        if (args != null)
        {
            // args[0] must be a boxed long; any other type makes the unboxing cast throw.
            long targetId = (long)args[0];
            IUnit target = Singleton<MapManager>.Instance.GetUnit(targetId);
            if (target != null && !target.IsDead)
            {
                if (m_Skin != null && m_Skin.BulletGo != null)
                {
                    BulletMono go = Singleton<BattleManager>.Instance.GetBulletMono(m_Skin.BulletGo);
                    go.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
                    // The bullet starts at the skin's shoot point if there is one, else at the
                    // actor's own position.
                    go.transform.position = m_Skin.ShootPointGo != null ? m_Skin.ShootPointGo.transform.position : Position;

                    // The direction runs from the actor to the spawn point, so it is a zero vector
                    // when there is no shoot point.
                    Vector3 shootDir = go.transform.position - Position;
                    go.Fire(this, target, shootDir, false, ProVo.SputterRange, SkillEffectType.Damage);
                    // The bullet is activated only after Fire has set its owner, target and
                    // sputter range.
                    go.gameObject.SetActive(true);

                }
                else
                {
                    Singleton<BattleManager>.Instance.DoAttack(this, target, SkillEffectType.Damage);
                }
            }
        }
    }
}
