/*
 * Sets up an enemy unit for battle on top of Monster. Init sizes and places it, attaches its HP
 * bar and starts it idling. UpdateRange builds box-shaped view and attack triggers from the unit's
 * stats. The Level setter pushes level changes into battle stats and notifies listeners.
 * UpdateDeadState marks death once and reports it to the parser for the unit's battle index.
 */
using UnityEngine;

public class BattleEnemyActor : Monster
{
    // 角色单位初始化
    public override void Init(ActorVo vo)
    {
        // base.Init runs first because the lines below use m_Root, m_HpParser and m_Vo.
        base.Init(vo);

        RefreshFinalPro();

        m_HpParser.Init(this, HpBarType.UnFlush, m_Root, new Vector3(-0.188f, 0, -0.011f), MapType.EnemyForceHpColor);

        // v is null when vo is not an EnemyVo; only the non-BattleBox branch reads it.
        EnemyVo v = vo as EnemyVo;

        m_Root.name = "BattleEnemy:" + vo.Id;


        // Battle boxes always use 0.3; other enemies use 0.5 if they are bosses and 0.3 if not.
        if (vo.Type == UnitType.BattleBox)
        {
            Scale = 0.3f;
        }
        else
        {
            Scale = v.IsBoss ? 0.5f : 0.3f;
        }

        Direction = DirectionType.LeftDown;

        m_Root.position = vo.Position;

        PlayAction(ActionType.Idle);
    }

    public override void UpdateRange()
    {
        // 视野范围
        m_ViewRangeHandler.InitBoxCollider(this, RangeType.View, new Vector3(0, 0.2f), new Vector3(ProVo.ViewRange * 1.5f, 5f, 5f), MapType.RangeCareTags, ForceType.Enemy);
        // The box is 1.5 times ViewRange wide, raised 0.2 on y. For example, a ViewRange of 4
        // gives a 6 x 5 x 5 box.
        m_ViewRangeHandler.AddEventListener(RangeEventType.Update, ViewRangeUpdateHandler);

        // 攻击范围
        m_AttackRangeHandler.InitBoxCollider(this, RangeType.Attack, new Vector3(0, 0.2f), new Vector3(ProVo.AtkRange * 1.5f, 5f, 5f), MapType.RangeCareTags, ForceType.Enemy);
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
			// Setting the same level returns early, so no events fire.
			if(m_Vo.Level.Equals(value)) return;
			int d = value - m_Vo.Level;
			m_Vo.Level = value;
            // Only a rise calls RefreshEnemyFinalBattlePro, with the level difference; going from
            // 3 to 5 passes d = 2. A drop only stores the new level.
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

    // 更新死亡状态
    protected override void UpdateDeadState()
    {
		// 角色死亡
		if(m_Vo.ProVo.Hp <= 0 && !m_Vo.IsDead)
		{
			// Setting IsDead here keeps this branch from running again on later calls; the
			// collider is turned off so the body stops taking part in hits.
			m_Vo.IsDead = true;
            m_ColliderHandler.Enabled = false;
			
			if (m_HpParser != null) m_HpParser.Type = HpBarType.AlwaysHide;
			Singleton<LogMgr>.Instance.Log("【"+m_Vo.Name + m_Vo.Id +"】已经死亡。");

            LockActor();
            // A null parser, for example when no battle matches BattleIndex, just skips the
            // report.
            IBattleParser parser = Singleton<BattleManager>.Instance.GetParser(m_Vo.BattleIndex);
            if (parser != null)
            {
                parser.SetEnemyDead(Id);
            }
        }
    }
}
