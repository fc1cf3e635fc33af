/*
 * Flies a projectile from its spawn point to a fixed target point, then applies its hit and
 * destroys itself. Fire stores the shooter and target ids and picks a start speed from the
 * distance. FixedUpdate moves a virtual point along the straight line, lifts it into an arc and
 * turns the sprite along its motion. On arrival it applies the effect to the target, or to every
 * enemy unit in a sphere, and spawns an explosion. A timed Destroy removes the bullet after
 * m_LifeTime in any case.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 子弹
/// </summary>
public class BulletMono : MonoBehaviour
{
    /// <summary>
    /// 生命时间
    /// </summary>
    public float m_LifeTime = 3.0f;

    /// <summary>
    /// 加速时间
    /// </summary>
    public float m_SpeedUpOverTime = 0.5f;

    /// <summary>
    /// 命中感应距离
    /// </summary>
    public float m_HitDistance = 0.2f;

    /// <summary>
    /// 冻结朝向
    /// </summary>
    public bool m_FreezeRotation = false;

    /// <summary>
    /// 曲线偏移
    /// </summary>
    public float m_OffsetY = 0.5f;

    /// <summary>
    /// 飞行距离｜速度范围
    /// </summary>
    public Vector2 m_DistanceArea = new Vector2(2, 5);
    /// <summary>
    /// Fire maps the target distance within m_DistanceArea linearly onto this speed range.
    /// </summary>
    public Vector2 m_SpeedArea = new Vector2(2, 5);

    /// <summary>
    /// 爆炸特效
    /// </summary>
    public GameObject m_ExplosionFx;

    /// <summary>
    /// 群体攻击
    /// </summary>
    private bool m_IsAoe = false;
    /// <summary>
    /// Overwritten by Fire; it is the radius of the OverlapSphere used for area hits.
    /// </summary>
    private float m_AoeRadius = 0.3f;

    public float m_ExplosionDuration = 1;

    /// <summary>
    /// 移动速度
    /// </summary>
    private float m_Speed;

    /// <summary>
    /// 起始位置
    /// </summary>
    private Vector3 m_OriginPosition;

    /// <summary>
    /// 发射者
    /// </summary>
    private long m_Sponsor;

    /// <summary>
    /// 目标
    /// </summary>
    private long m_Target;

    /// <summary>
    /// 目标的偏移量
    /// </summary>
    private Vector3 m_TargetOffset;

    /// <summary>
    /// 目标位置
    /// </summary>
    private Vector3 m_TargetPosition;

    /// <summary>
    /// 虚拟位置
    /// </summary>
    private Vector3 m_MyVirtualPosition;

    /// <summary>
    /// 历史位置
    /// </summary>
    private Vector3 m_MyPreviousPosition;
    /// <summary>
    /// Seconds of fixed steps since firing; multiplied by m_Speed it gives the distance covered
    /// along the straight line.
    /// </summary>
    private float m_Counter;

    /// <summary>
    /// Sprite
    /// </summary>
    private SpriteRenderer m_Sprite;

    /// <summary>
    /// 特效类型
    /// </summary>
    private SkillEffectType m_EffectType;

    private string[] m_CareTags = new string[] {TagType.MapActor.ToString(), TagType.MapBuild.ToString()};


    /// <summary>
    /// 发射
    /// </summary>
    public void Fire(IUnit sponsor, IUnit target, Vector3 offset, bool isAoe = false, float aoeRadius = 0.3f, SkillEffectType effectType = SkillEffectType.Damage)
    {
        // Only ids are kept. At impact FixedUpdate looks both units up again through MapManager
        // and skips the hit when the shooter lookup gives null.
        this.m_Sponsor = sponsor.Id;
        this.m_Target = target.Id;
        this.m_TargetOffset = offset;
        this.m_IsAoe = isAoe;
        this.m_AoeRadius = aoeRadius;
        this.m_EffectType = effectType;
        m_Sprite = GetComponent<SpriteRenderer>();
        // Hidden until the first FixedUpdate has placed and rotated it, so it is not drawn at the
        // spawn pose.
        m_Sprite.enabled = false;
        m_OriginPosition = m_MyVirtualPosition = m_MyPreviousPosition = transform.position;
        m_TargetPosition = target.Position + m_TargetOffset;
        var newDistance = m_TargetPosition - m_OriginPosition;
        var nearDistance = Mathf.Min(m_DistanceArea.y, newDistance.magnitude);
        var farDistance = Mathf.Max(m_DistanceArea.x, newDistance.magnitude) - m_DistanceArea.x;
        var speedArea = m_SpeedArea.y - m_SpeedArea.x;
        var allow = m_DistanceArea.y - m_DistanceArea.x;
        // Fraction of the distance range beyond its lower bound. With the defaults (2,5), a target
        // at 3.5 gives (3.5-2)/3 = 0.5 and speed 2+0.5*3 = 3.5. A target nearer than 2 gets speed
        // 2, and a target at 8 gets upRate 2 and speed 8, because nothing clamps the value.
        var upRate = farDistance / allow;
        m_Speed = m_SpeedArea.x + upRate * speedArea;
        // Clear in time
        Destroy(gameObject, m_LifeTime);
    }

    private void FixedUpdate()
    {
        m_Counter += Time.fixedDeltaTime;            
        // Progress is m_Counter times the current speed, so raising the speed rescales all elapsed
        // time as well, and travel grows quadratically with time.
        m_Speed += Time.fixedDeltaTime * m_SpeedUpOverTime;
        var currentDistance = m_TargetPosition - m_OriginPosition; // origin position to target position, total error
        var leftDistance = m_TargetPosition - m_MyVirtualPosition; // my position to target position, left error
        // Lerp clamps its fraction to 1, so the virtual point stops exactly at the target.
        m_MyVirtualPosition = Vector3.Lerp(m_OriginPosition, m_TargetPosition, m_Counter * m_Speed / currentDistance.magnitude);
        // 增加弹道拋物线
        transform.position = AddBallisticOffset(currentDistance.magnitude, leftDistance.magnitude);
        // 方向朝向目标 
        LookAtDirection2D(transform.position - m_MyPreviousPosition);
        m_MyPreviousPosition = transform.position;
        m_Sprite.enabled = true;
        // leftDistance was measured before this step's move, so the hit fires one fixed step after
        // the virtual point comes within m_HitDistance.
        if (leftDistance.magnitude <= m_HitDistance)
        {
            // When the shooter is not found, no damage and no explosion happen, but the bullet is
            // still destroyed below.
            var sponsor = MapManager.Instance.GetUnit(m_Sponsor);
            if (sponsor != null)
            {
                if (!m_IsAoe)
                {
                    var target = MapManager.Instance.GetUnit(m_Target);
                    if (target != null && sponsor.ForceType != target.ForceType && !target.IsDead)
                    {
                        BattleManager.Instance.DoAttack(sponsor, target, m_EffectType);
                    }
                }
                else
                {
                    // Centred on the drawn position, which includes the arc offset; only colliders
                    // with a care tag and a UnitColliderHandler count.
                    var colliders = Physics.OverlapSphere(transform.position, m_AoeRadius);
                    foreach (var col in colliders)
                    {
                        if (m_CareTags.Contains(col.tag))
                        {
                            var handler = col.gameObject.GetComponent<UnitColliderHandler>();
                            if (handler == null) continue;
                            var target = MapManager.Instance.GetUnit(handler.Id);
                            if (target != null && sponsor.ForceType != target.ForceType && !target.IsDead)
                            {
                                BattleManager.Instance.DoAttack(sponsor, target, m_EffectType);
                            }
                        }
                    }
                }
                #region 爆炸
                if (m_ExplosionFx != null)
                {
                    var explosionFx = Instantiate(m_ExplosionFx);
                    // Parented to the bullet's parent rather than the bullet, so the
                    // Destroy(gameObject) below does not take the effect with it.
                    explosionFx.transform.SetParent(transform.parent);
                    explosionFx.transform.position = transform.position;
                    Destroy(explosionFx, m_ExplosionDuration);
                }
                #endregion
            }
            Destroy(gameObject);
        }
    }

    private void LookAtDirection2D(Vector2 direction)
    {
        if (!m_FreezeRotation)
        {
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);  
        }
    }

    private Vector3 AddBallisticOffset(float originDistance, float distanceToAim)
    {
        // Height is m_OffsetY * originDistance * sin(pi * travelled fraction): zero at start and
        // end, and highest halfway. For example, a distance of 4 with 2 left and an m_OffsetY of
        // 0.5 gives 0.5*4*1 = 2 units up.
        if (m_OffsetY > 0)
        {
            var aa = Mathf.Sin(Mathf.PI * ((originDistance - distanceToAim) / originDistance));
            aa *= originDistance;
            return m_MyVirtualPosition + m_OffsetY * aa * Vector3.up;
        }
        return m_MyVirtualPosition;
    }
}
