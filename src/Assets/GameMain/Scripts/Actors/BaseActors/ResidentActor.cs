/*
 * Drives a friendly resident. Init starts a repeating timer for HP regeneration, restores a fallen
 * state and applies the stored home. Chat and thinking pops follow lock, free and visibility, and
 * are silenced in battle. Attacks choose melee, gun or bomb from the item in equip slot 0. Death
 * is a recoverable fall-down that reverses once HP is back to max. The Home setter builds a square
 * work area around the home building, which IsValidWorkRect and GetWorkDistance use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ResidentActor : BaseActor
{
    private ResidentVo m_ResidentVo;
    /// <summary>
    /// A value of 0 means no timer is registered; ClearTimePass relies on this.
    /// </summary>
    private uint m_TimePassId;
    private const float CheckProTime = 1;
    /// <summary>
    /// Filled in by the Home setter; it is empty when the resident has no home building.
    /// </summary>
    protected RectInt m_WorkRect;
    protected ActorChatPop m_ChatPop;
    protected ActorThinkingPop m_ThinkPop;
    // 角色单位初始化
    public override void Init(ActorVo vo)
    {
        m_ResidentVo = vo as ResidentVo;

        base.Init(vo);
        m_Root.name = vo.Name + ":" + vo.Id;

        Scale = 0.15f;


        // Any earlier timer is removed first, so a repeated Init does not leave two regeneration
        // timers running.
        ClearTimePass();
        m_TimePassId = Singleton<TimerHeap>.Instance.AddTimer(CheckProTime, TimePassHandler);

        // If the stored HP is already 0, this marks the resident dead so it can be registered as
        // fallen right away. The fall animation handler would otherwise do that.
        UpdateDeadState();
        if (m_Vo.IsDead)
        {
            Model<JobModel, BaseModelEvent>.Instance.AddFallDown(Id);
        }

        RefreshFinalPro();

        // A home is applied only when it is positive; otherwise m_WorkRect is left as it was.
        if(m_ResidentVo.Home > 0)
        {
            Home = m_ResidentVo.Home;
        }

        m_HpParser.Init(this, HpBarType.UnFlush, m_Root, new Vector3(-0.188f, 0, -0.011f), MapType.FriendForceHpColor);
    }

    public override void FreeActor()
    {
        // Freeing shows both pops again, and LockActor below hides them.
        if (m_ChatPop != null)
        {
            m_ChatPop.Visible = true;
        }
        if (m_ThinkPop != null)
        {
            m_ThinkPop.Visible = true;
        }
        base.FreeActor();
    }
    public override void LockActor()
    {
        if (m_ChatPop != null)
        {
            m_ChatPop.Visible = false;
        }
        if (m_ThinkPop != null)
        {
            m_ThinkPop.Visible = false;
        }
        base.LockActor();
    }

    public override bool Visible
    {
        get
        {
            return base.Visible;
        }

        set
        {
            base.Visible = value;
            if (m_ChatPop != null)
            {
                // The pops copy m_Visible after the base setter runs, so they match whatever the
                // base stored.
                m_ChatPop.Visible = m_Visible;
            }
            if (m_ThinkPop != null)
            {
                m_ThinkPop.Visible = m_Visible;
            }
        }
    }

    public override void ChatPop(string desc, float cd)
    {
        // Pops are suppressed while the resident is in battle; showing a chat hides the thinking
        // pop, and ThinkPop hides the chat.
        if (!Singleton<BattleManager>.Instance.IsInBattle(Id))
        {
            if (m_ChatPop != null)
            {
                m_ChatPop.Chat(desc, cd);
            }
            if (m_ThinkPop != null)
            {
                m_ThinkPop.Hide();
            }
        }
    }
    public override void ThinkPop(ActorFeelingType type, float duration, float cd)
    {
        if (!Singleton<BattleManager>.Instance.IsInBattle(Id))
        {
            if (m_ThinkPop != null)
            {
                m_ThinkPop.Show(type, duration, cd);
            }
            if (m_ChatPop != null)
            {
                m_ChatPop.Hide();
            }
        }
    }

    // 获得角色蒙皮
    protected override IActorSkin GetActorSkin()
    {
        ResidentActorSkin skin = Singleton<PoolManager>.Instance.Impl<ResidentActorSkin>();

        skin.Init((ResidentSkinVo)m_Vo.SkinVo, PrefabSubFolderName.ActorSkinRoots, m_Root);
        skin.Layer = 10;
        skin.SortLayerName = "GameMap";
        skin.SortingOrder = 0;
        skin.Scale = 0.15f;
        return skin;
    }

    protected void ClearTimePass()
    {
        if (m_TimePassId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_TimePassId);
            m_TimePassId = 0;
        }
    }

    protected override void AttackTriggerHandler(object[] args)
    {
        if (args != null)
        {
            long targetId = (long)args[0];
            IUnit target = Singleton<MapManager>.Instance.GetUnit(targetId);
            if (target != null && !target.IsDead)
            {
                // Melee is the default when there are no equips or slot 0 is empty.
                ItemMinorType weaponType = ItemMinorType.MeleeWeapon;
                if (m_Equips != null)
                {
                    ItemVoData wpp = m_Equips[0];
                    if (wpp != null)
                    {
                        weaponType = wpp.Lo.MinorType;
                    }
                }
                switch (weaponType)
                {
                    case ItemMinorType.MeleeWeapon:
                        //近战武器
                        Singleton<BattleManager>.Instance.DoAttack(this, target, SkillEffectType.Damage);
                        break;
                    case ItemMinorType.GunWeapon:
                        // Gun and bomb shots differ in bullet type and in the boolean passed to
                        // Fire: false for the gun, true for the bomb.
                        BulletMono gunBullet = Singleton<BattleManager>.Instance.GetBulletMono(BulletType.Gun);
                        gunBullet.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
                        gunBullet.transform.position = m_Skin.ShootPointGo != null ? m_Skin.ShootPointGo.transform.position : Position;

                        Vector3 shootDir = gunBullet.transform.position - Position;
                        gunBullet.Fire(this, target, shootDir, false, ProVo.SputterRange, SkillEffectType.Damage);
                        gunBullet.gameObject.SetActive(true);
                        break;
                    case ItemMinorType.BombWeapon:
                        BulletMono bomb = Singleton<BattleManager>.Instance.GetBulletMono(BulletType.HandBomb);
                        bomb.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
                        bomb.transform.position = m_Skin.ShootPointGo != null ? m_Skin.ShootPointGo.transform.position : Position;

                        Vector3 dir = bomb.transform.position - Position;
                        bomb.Fire(this, target, dir, true, ProVo.SputterRange, SkillEffectType.Damage);
                        bomb.gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public void CarryActor(long id)
    {
        if (m_Skin != null) m_Skin.CarryActor(id);
    }

    public bool IsCarryingActor()
    {
        return m_Skin != null ?  m_Skin.IsCarryingActor() : false;
    }

    public void StopCarryActor(bool isResetTarget = true)
    {
        if (m_Skin != null) m_Skin.StopCarryActor(isResetTarget);
    }

    protected override void RefreshFinalPro()
    {
        // The skin's animation speed is MoveSpeed divided by the model's base MoveSpeed factor;
        // for example, 3 / 2 gives 1.5.
        ActorProUtils.RefreshResidentPro(this);

        ActorProFactor factor = Model<RiskerModel, RiskerModelEvent>.Instance.ProFactor;
        m_Skin.SpeedRate = MoveSpeed / factor.MoveSpeed;
    }


    protected virtual void TimePassHandler()
    {
        // A fallen resident regains 5% of HpMax per tick only if the game mode allows fall-down
        // recovery and it is neither rescued nor inside a building. With HpMax 100 that is 5 HP.
        if (IdeaStateType == IdeaStateType.FallDown)
        {
            if (Model<UserModel, UserModelEventType>.Instance.GameModeLo.FallDownRecover)
            {
                if(!IsRescued && EntryBuildId <= 0)
                {
                    if (ProVo.HpMax > ProVo.Hp)
                    {
                        FixHp(Mathf.RoundToInt(ProVo.HpMax * 0.05f));
                    }
                }
            }
        }
        else
        {
            // A standing resident regains 3% per tick, rounded (HpMax 100 gives 3), and only when
            // its action state is None.
            if(ActionState == ActionStateType.None)
            {
                if (ProVo.HpMax > ProVo.Hp)
                {
                    FixHp(Mathf.RoundToInt(ProVo.HpMax * 0.03f));
                }
                
            }
        }
    }

    // 更新死亡状态
    protected override void UpdateDeadState()
    {
        // 角色死亡
        if (m_Vo.ProVo.Hp <= 0 && !m_Vo.IsDead)
        {
            // The battle log entry is written only for residents in a battle, before the death
            // state is applied.
            if(BattleIndex > 0)
            {
                string name = ColorUtils.SetTextColor(Name, "#FF9900");
                string desc = LaMgr.GetLa("Behaviour_DieAndReturn");
                desc = StringUtils.ReplaceStr(desc, "%name%", name);
                Singleton<BattleManager>.Instance.AddBattleLog(BattleIndex, desc);
            }
            m_Vo.IsDead = true;
            m_ColliderHandler.Enabled = false;
            // Death puts the resident into FallDown rather than removing it; JobModel registration
            // waits for DeadActionCompleteHandler.
            IdeaStateType = IdeaStateType.FallDown;
            DispatchEvent(ActorProType.UpdateBehavior, null);
            PlayAction(ActionType.ToFallDown, DeadActionCompleteHandler);
            Model<RiskerModel, RiskerModelEvent>.Instance.DispatchEvent(RiskerModelEvent.AnyFirendDie, null);
            Singleton<LogMgr>.Instance.Log("【" + m_Vo.Name + "】已经死亡。");
        }
        else if (m_Vo.IsDead && m_Vo.ProVo.Hp >= m_Vo.ProVo.HpMax)
        {
            // Revival happens only once HP has climbed back to HpMax, not as soon as it goes above
            // 0.
            m_Vo.IsDead = false;
            m_ColliderHandler.Enabled = true;

            Model<JobModel, BaseModelEvent>.Instance.RemoveFallDown(Id);
            // A resident that fell inside a building leaves it and gets a Reset idea state;
            // otherwise it goes straight back to idle.
            if (EntryBuildId > 0)
            {
                BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(EntryBuildId);
                if (proxy != null)
                {
                    proxy.Exit(Id);
                }
                EntryBuildId = 0;
                IdeaStateType = IdeaStateType.Reset;
            }
            else
            {
                PlayAction(ActionType.Idle);
                IdeaStateType = IdeaStateType.Idle;
            }
        }
    }

    protected virtual void DeadActionCompleteHandler(object[] args)
    {
        // IsDead is checked again so that a resident revived before the fall animation ends is not
        // registered as fallen.
        if (IsDead)
        {
            Model<JobModel, BaseModelEvent>.Instance.AddFallDown(Id);
            HpParser.Type = HpBarType.AlwaysHide;
        }
    }

    public override ForceType ForceType
    {
        get
        {
            return ForceType.Friend;
        }
    }

    // 更改装备换肤
    protected override void UpdateEquipSkin()
    {
        ResidentSkinVo skinVo = this.GetSkinVo<ResidentSkinVo>() as ResidentSkinVo;
        // Overlay skins are rebuilt from scratch from slot 0 on each call; with no weapon skin the
        // weapon type goes back to melee.
        skinVo.OverlySkins.Clear();

        ItemVoData wp = m_Equips[0];
        if (wp != null && wp.Lo.Skin > 0)
        {

            Actor.SkinConfigLO slo = Actor.SkinConfigLO.Get(wp.Lo.Skin);
            skinVo.OverlySkins.Add(slo.Type, slo.id);
            skinVo.WeaponType = wp.Lo.MinorType;
        }
        else
        {
            skinVo.WeaponType = ItemMinorType.MeleeWeapon;
        }
        UpdateSkin();
    }

    public override bool IsValidWorkRect(BuildProxy proxy)
    {
        if(proxy == null)
        {
            return false;
        }
        // The rect comes from the Home setter; a null proxy is rejected first.
        if (m_WorkRect.Contains(proxy.IsoPosition))
        {
            return true;
        }
        return false;
    }

    public long Home {
        get
        {
            return m_ResidentVo.Home;
        }
        set
        {
            m_ResidentVo.Home = value;
            if(Model<BuildModel, BuildModelEventType>.Instance.HasBuild(value))
            {
                BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_ResidentVo.Home);
                int factor = Model<BuildModel, BuildModelEventType>.Instance.GetHomeAffectSize();
                // With the home at (10,10) and an affect size of 3, x and y become 7 and the size
                // is 7, covering cells 7 to 13. Near the map edge, a home at (1,1) gives x = 0, so
                // the area is no longer centered on the home.
                int x = Mathf.Max(0, proxy.IsoPosition.x - factor);
                int y = Mathf.Max(0, proxy.IsoPosition.y - factor);
                int width = factor * 2;
                int height = factor * 2;
                m_WorkRect = VectorUtils.UpdateRect(m_WorkRect, x, y, width + 1, height + 1);
            }
            else
            {
                // With no home building, the rect has zero size.
                m_WorkRect = VectorUtils.UpdateRect(m_WorkRect, 0, 0, 0, 0);
            }
            // The event fires and the AI is refreshed whether or not the home building exists.
            Model<RiskerModel, RiskerModelEvent>.Instance.DispatchEvent(RiskerModelEvent.AnyResidentUpdateHome, null);

            UpdateAi();
        }
    }

    public override float GetWorkDistance(BuildProxy proxy)
    {
        if(Home > 0 && Model<BuildModel, BuildModelEventType>.Instance.HasBuild(Home))
        {
            Vector2Int home = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(Home).IsoPosition;
            Vector2Int target = proxy.IsoPosition;
            // The distance is Manhattan distance on iso cells from the home building. With no
            // home, float.MaxValue is larger than any real distance.
            return VectorUtils.Manhattan(home, target);
        }
        return float.MaxValue;
    }

    public virtual void AddAssignWork(BuildProxy proxy)
    {

    }
    public virtual void RemoveAssignWork(BuildProxy proxy)
    {

    }
    public virtual List<BuildProxy> AssignWorks {
        get;
    }
    public ResidentVo ResidentVo
    {
        get
        {
            return m_ResidentVo;
        }
    }

    public override void Recover()
    {
        // The timer and both pops are released before the base recovers the actor.
        ClearTimePass();

        if(m_ChatPop != null)
        {
            m_ChatPop.Recover();
        }
        if(m_ThinkPop != null)
        {
            m_ThinkPop.Recover();
        }
        base.Recover();
    }

}
