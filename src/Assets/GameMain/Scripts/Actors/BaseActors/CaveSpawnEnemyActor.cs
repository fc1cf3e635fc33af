/*
 * Drives an enemy spawned at a cave. It keeps its EnemyVo for the death report. Its view and
 * attack ranges are sphere triggers. Each range update is turned into a per-category event
 * according to the unit type that changed, before the Monster base handler runs. On death it
 * reports to CaveModel by enemy id and entry building id, not to a battle parser.
 */
using UnityEngine;

public class CaveSpawnEnemyActor : Monster
{
    /// <summary>
    /// Holds vo cast to EnemyVo from Init; the EnemyVo property and the death report read it, and
    /// it is null if vo was not an EnemyVo.
    /// </summary>
    private EnemyVo m_EnemyVo;

    // 角色单位初始化
    public override void Init(ActorVo vo)
    {
        m_EnemyVo = vo as EnemyVo;

        base.Init(vo);

        RefreshFinalPro();

        m_HpParser.Init(this, HpBarType.UnFlush, m_Root, new Vector3(-0.188f, 0, -0.011f), MapType.EnemyForceHpColor);

        EnemyVo v = vo as EnemyVo;

        m_Root.name = "CaveSpawnEnemy:" + vo.Id;


        // v.IsBoss is read without a null check, so vo must be an EnemyVo. Bosses use 0.25 and
        // others 0.15, smaller than the battle enemy scales.
        Scale = v.IsBoss ? 0.25f : 0.15f;

        // Unlike the battle enemy, Init sets no direction and starts no idle action here.
        m_Root.position = vo.Position;
    }

    // 获得角色蒙皮
    protected override IActorSkin GetActorSkin()
    {
        MonsterActorSkin skin = Singleton<PoolManager>.Instance.Impl<MonsterActorSkin>();

        skin.Init(m_Vo.SkinVo, PrefabSubFolderName.ActorSkinRoots, m_Root);
        skin.Layer = 10;
        return skin;
    }

    // 更改装备换肤
    protected override void UpdateEquipSkin()
    {
    }



	// 等级Getter/Setter
	public override int Level {
		get {
			return m_Vo.Level;
		}

		set {
			// Equal values return before anything changes or any event is sent.
			if(m_Vo.Level.Equals(value)) return;
			int d = value - m_Vo.Level;
			m_Vo.Level = value;
			
			// Battle stats are refreshed only when the level goes up, by the difference; a drop
			// just stores the new level.
			if (d > 0)
			{
				ActorProUtils.RefreshEnemyFinalBattlePro(m_Vo as EnemyVo, d);
			}
			RefreshFinalPro();
			DispatchEvent(ActorProType.Level, null);
            DispatchEvent(ActorProType.UpdateBattleProEvent, null);
        }
	}

	// 刷新最终属性
	protected override void RefreshFinalPro()
    {
    }

    public override void UpdateRange()
    {
        // 视野范围
        m_ViewRangeHandler.InitSphereCollider(this, RangeType.View, new Vector3(0, 0.2f, 0), ProVo.ViewRange * 0.4f / 1, MapType.RangeCareTags, ForceType.Enemy);
        m_ViewRangeHandler.AddEventListener(RangeEventType.Update, ViewRangeUpdateHandler);

        // 攻击范围
        m_AttackRangeHandler.InitSphereCollider(this, RangeType.Attack, new Vector3(0, 0.2f, 0), ProVo.AtkRange * 0.4f / 1, MapType.RangeCareTags, ForceType.Enemy);
        m_AttackRangeHandler.AddEventListener(RangeEventType.Update, AttackRangeUpdateHandler);
    }

    // 关心其他单位的离开
    public override bool isCareUnitRemove
    {
        get
        {
            return true;
        }
    }

    protected override void AttackRangeUpdateHandler(IEventListener<RangeEventType> target, object args)
    {
        // args is unboxed to UnitType, so the range handler must pass a boxed UnitType or the cast
        // throws. Visitor, VisitorBus and Risker all count as residents.
        UnitType type = (UnitType)args;
        switch (type)
        {
            case UnitType.DefenseBuild:
                DispatchEvent(ActorProType.AttackRangeDefenseBuildAmount, null);
                break;
            case UnitType.CommonBuild:
                DispatchEvent(ActorProType.AttackRangeCommonBuildAmount, null);
                break;
            case UnitType.CenterBuild:
                DispatchEvent(ActorProType.AttackRangeCenterBuildAmount, null);
                break;
            case UnitType.Visitor:
            case UnitType.VisitorBus:
            case UnitType.Risker:
                DispatchEvent(ActorProType.AttackRangeResidentAmount, null);
                break;
            default:
                break;
        }
        // The base handler runs after the category event for every unit type, including the types
        // that match no case.
        base.AttackRangeUpdateHandler(target, args);
    }

    protected override void ViewRangeUpdateHandler(IEventListener<RangeEventType> target, object args)
    {
        // Same mapping as the attack handler, but it raises the ViewRange events.
        UnitType type = (UnitType)args;
        switch (type)
        {
            case UnitType.DefenseBuild:
                DispatchEvent(ActorProType.ViewRangeDefenseBuildAmount, null);
                break;
            case UnitType.CommonBuild:
                DispatchEvent(ActorProType.ViewRangeCommonBuildAmount, null);
                break;
            case UnitType.CenterBuild:
                DispatchEvent(ActorProType.ViewRangeCenterBuildAmount, null);
                break;
            case UnitType.Visitor:
            case UnitType.VisitorBus:
            case UnitType.Risker:
                DispatchEvent(ActorProType.ViewRangeResidentAmount, null);
                break;
            default:
                break;
        }
        base.ViewRangeUpdateHandler(target, args);
    }
    protected override void UpdateDeadState()
    {
        // 角色死亡
        if (m_Vo.ProVo.Hp <= 0 && !m_Vo.IsDead)
        {
            // The IsDead check means this block runs only once per death; the HP bar is then
            // hidden and the collider switched off.
            m_Vo.IsDead = true;
            m_ColliderHandler.Enabled = false;

            if (m_HpParser != null) m_HpParser.Type = HpBarType.AlwaysHide;
            // The entry building id is passed along with the death message.
            Singleton<LogMgr>.Instance.Log("【" + m_Vo.Name + m_Vo.Id + "】已经死亡。",m_EnemyVo.EntryBuildId);

            // The cave model receives both ids, so it knows which spawn and which entry building
            // the dead enemy belongs to.
            Model<CaveModel, CaveModelEventType>.Instance.SetCaveSpawnEnemyDead(m_EnemyVo.Id, m_EnemyVo.EntryBuildId);
        }
    }
    public EnemyVo EnemyVo {
        get {
            return m_EnemyVo;
        }
    }
}
