/*
 * Shows one resident's details in a UI panel: name, sex, level progress, gold, four needs with
 * colour bands, mood, traits, abilities, equipment slots, current behaviour and a pooled skin
 * model drawn inside the panel. Init looks up every widget once by name. Open takes the actor id,
 * calls ResetActor and points the need tooltips at callbacks that build their text when shown.
 * ResetActor moves the listeners from the previous actor to the new one, repaints everything
 * through UpdateInfo, steers the camera and highlights the actor's home building. Each registered
 * property event re-runs its handler while the panel is open, and Close releases the skin, the
 * camera follow and the highlight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActorPanel : Panel
{
    #region Old
    private GameButton m_CloseBtn;
    private GameButton m_ExpelBtnBtn;
    private GameObject m_SexMale;
    private GameObject m_SexFemale;
    private GameButton m_RenameBtn;
    private Text m_NameText;
    private Text m_LevelText;
    private Text m_GoldText;
    private Text m_BehaviorDescText;
    /// <summary>
    /// Trait label colour for GainType.Good natures; the next colour is used for GainType.Bad, and
    /// white for Normal.
    /// </summary>
    private static readonly Color UsefulNatureColor = new Color(0.078f, 0.729f, 0.827f);
    private static readonly Color HarmfulNatureColor = new Color(0.827f, 0.219f, 0.078f);
    /// <summary>
    /// Three trait labels, index-aligned with m_TalentTooltips and with the first three entries of
    /// the actor's Natures list.
    /// </summary>
    private List<Text> m_Talents;
    private List<TooltipBinder> m_TalentTooltips;
    private Text m_EnergyText;
    private Text m_HealthText;
    private Text m_SatiationText;
    private Text m_RecreationText;
    private Text m_HappinessText;
    /// <summary>
    /// Need tooltips; Open switches them to dynamic mode so their text is built from the actor id
    /// each time they are shown.
    /// </summary>
    private TooltipBinder m_EnergyTooltip;
    private TooltipBinder m_HealthTooltip;
    private TooltipBinder m_SatiationTooltip;
    private TooltipBinder m_RecreationTooltip;
    private TooltipBinder m_HappinessTooltip;

    /// <summary>
    /// Each shows the current ability followed by the base value in brackets, written by
    /// LevelChangeHandler.
    /// </summary>
    private Text m_BattleAbilityText;
    private Text m_ExploreAbilityText;
    private Text m_WorkAbilityText;
    private Text m_ResearchAbilityText;

    /// <summary>
    /// Equipment slot views, created in Init and reopened with the equipped item on every equipment
    /// change.
    /// </summary>
    private ResidentWeaponEquipIconSubPanel m_WeaponItem;
    private ResidentEquipIconSubPanel m_HatItem;
    private ResidentEquipIconSubPanel m_CoatItem;
    private ResidentEquipIconSubPanel m_GloveItem;
    private ResidentEquipIconSubPanel m_ShoeItem;
    private ResidentEquipIconSubPanel m_NecklaceItem;
    private ResidentEquipIconSubPanel m_RingItem;

    /// <summary>
    /// Parent transform for the pooled skin model shown inside the panel.
    /// </summary>
    private Transform m_ActorTransform;

    /// <summary>
    /// Pooled skin instance owned by this panel from RefreshBaseInfo until Close; it goes back to
    /// PoolManager before it is replaced.
    /// </summary>
    private ResidentActorSkin m_Skin;
    /// <summary>
    /// Actor currently shown; null before the first Open and after Close, and read by every handler
    /// below.
    /// </summary>
    private RiskerActor m_Actor;

    /// <summary>
    /// Runs once to cache widgets by their object names in the panel prefab; every later method
    /// assumes these lookups succeeded.
    /// </summary>
    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBtn = opLogicBase.GetComponent<GameButton>("CloseBtn");
        m_ExpelBtnBtn = opLogicBase.GetComponent<GameButton>("ExpelBtn");

        m_SexMale = opLogicBase.GetGameObject("MaleIcon");
        m_SexFemale = opLogicBase.GetGameObject("FemaleIcon");

        m_RenameBtn = opLogicBase.GetComponent<GameButton>("RenameBtn");

        m_NameText = opLogicBase.GetComponent<Text>("ActorNameText");
        m_LevelText = opLogicBase.GetComponent<Text>("LevelValueText");
        m_GoldText = opLogicBase.GetComponent<Text>("GoldValueText");

        m_BehaviorDescText = opLogicBase.GetComponent<Text>("BehaviorDesc");


        // The same three objects carry both a Text and a TooltipBinder, so a trait name and its
        // description share one slot.
        m_Talents = new List<Text>();
        m_Talents.Add(opLogicBase.GetComponent<Text>("TraitsText_1"));
        m_Talents.Add(opLogicBase.GetComponent<Text>("TraitsText_2"));
        m_Talents.Add(opLogicBase.GetComponent<Text>("TraitsText_3"));

        m_TalentTooltips = new List<TooltipBinder>();
        m_TalentTooltips.Add(opLogicBase.GetComponent<TooltipBinder>("TraitsText_1"));
        m_TalentTooltips.Add(opLogicBase.GetComponent<TooltipBinder>("TraitsText_2"));
        m_TalentTooltips.Add(opLogicBase.GetComponent<TooltipBinder>("TraitsText_3"));

        m_EnergyText = opLogicBase.GetComponent<Text>("EnergyValue");
        m_HealthText = opLogicBase.GetComponent<Text>("HealthValue");
        m_SatiationText = opLogicBase.GetComponent<Text>("SatiationValue");
        m_RecreationText = opLogicBase.GetComponent<Text>("EntertainmentValue");
        m_HappinessText = opLogicBase.GetComponent<Text>("MoodValue");

        m_EnergyTooltip = opLogicBase.GetComponent<TooltipBinder>("EnergyInfo");
        m_HealthTooltip = opLogicBase.GetComponent<TooltipBinder>("HealthInfo");
        m_SatiationTooltip = opLogicBase.GetComponent<TooltipBinder>("SatiationInfo");
        m_RecreationTooltip = opLogicBase.GetComponent<TooltipBinder>("EntertainmentInfo");
        m_HappinessTooltip = opLogicBase.GetComponent<TooltipBinder>("MoodInfo");

        m_BattleAbilityText = opLogicBase.GetComponent<Text>("BattleAbilityValue");
        m_ExploreAbilityText = opLogicBase.GetComponent<Text>("ExploreAbilityValue");
        m_WorkAbilityText = opLogicBase.GetComponent<Text>("WorkAbilityValue");
        m_ResearchAbilityText = opLogicBase.GetComponent<Text>("ResearchAbilityValue");

        // The slot sub-panels are created with new and then bound to existing child objects by
        // SetDisplayObject.
        m_WeaponItem = new ResidentWeaponEquipIconSubPanel();
        m_CoatItem = new ResidentEquipIconSubPanel();
        m_HatItem = new ResidentEquipIconSubPanel();
        m_GloveItem = new ResidentEquipIconSubPanel();
        m_ShoeItem = new ResidentEquipIconSubPanel();
        m_NecklaceItem = new ResidentEquipIconSubPanel();
        m_RingItem = new ResidentEquipIconSubPanel();

        m_WeaponItem.SetDisplayObject(opLogicBase.GetGameObject("WeaponItem"));
        m_HatItem.SetDisplayObject(opLogicBase.GetGameObject("HatItem"));
        m_CoatItem.SetDisplayObject(opLogicBase.GetGameObject("CoatItem"));
        m_GloveItem.SetDisplayObject(opLogicBase.GetGameObject("GloveItem"));
        m_ShoeItem.SetDisplayObject(opLogicBase.GetGameObject("ShoeItem"));
        m_NecklaceItem.SetDisplayObject(opLogicBase.GetGameObject("NecklaceItem"));
        m_RingItem.SetDisplayObject(opLogicBase.GetGameObject("RingItem"));

        m_ActorTransform = opLogicBase.GetGameObject("ActorContainer").transform;
    }

    /// <summary>
    /// args[0] must be the actor id boxed as a long; a boxed int would fail this unboxing cast.
    /// </summary>
    public override void Open(object[] args = null)
    {
        long id = (long)args[0];

        // The actor is loaded and drawn before base.Open is called.
        ResetActor(id);
        // Each tooltip stores the id and a property key in Args; GetProTips unpacks them in the
        // same order when the tooltip asks for its text.
        m_EnergyTooltip.Type = TooltipType.Dynamic;
        m_EnergyTooltip.DynamicDescFunc = GetProTips;
        m_EnergyTooltip.Args = new object[] { id, "Energy" };
        m_HealthTooltip.Type = TooltipType.Dynamic;
        m_HealthTooltip.DynamicDescFunc = GetProTips;
        m_HealthTooltip.Args = new object[] { id, "Health" };
        m_SatiationTooltip.Type = TooltipType.Dynamic;
        m_SatiationTooltip.DynamicDescFunc = GetProTips;
        m_SatiationTooltip.Args = new object[] { id, "Satiation" };
        m_RecreationTooltip.Type = TooltipType.Dynamic;
        m_RecreationTooltip.DynamicDescFunc = GetProTips;
        m_RecreationTooltip.Args = new object[] { id, "Recreation" };
        m_HappinessTooltip.Type = TooltipType.Dynamic;
        // Mood uses its own text builder and needs only the id.
        m_HappinessTooltip.DynamicDescFunc = GetHappinessTips;
        m_HappinessTooltip.Args = new object[] { id };


        base.Open(args);
    }

    /// <summary>
    /// Dynamic tooltip callback: args is the array set in Open, with the id first and the property
    /// name second, both passed on to ActorProUtils.
    /// </summary>
    private string GetProTips(object[] args)
    {
        long id = (long)args[0];
        string proType = (string)args[1];
        return ActorProUtils.GetProTips(id, proType);
    }

    private string GetHappinessTips(object[] args)
    {
        long id = (long)args[0];
        return ActorProUtils.GetHappinessTips(id);
    }

    /// <summary>
    /// Switches the panel to another actor, and can be called while the panel is already open.
    /// Order matters: the listeners and home highlight of the old actor are cleared before m_Actor
    /// is replaced. Otherwise the old actor would keep calling handlers that now draw the new one.
    /// </summary>
    public void ResetActor(long id)
    {
        RemoveActorEvents();

        // A Home above zero is treated as a home building id; the lookup may still return null.
        if (m_Actor != null && m_Actor.Home > 0)
        {
            BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Actor.Home);
            if (proxy != null)
            {
                proxy.IsShowAffectArea = false;
                proxy.IsSelectBuild = false;
            }
        }
        // The id must name a RiskerActor present on the map, because the lines below dereference
        // m_Actor directly.
        m_Actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(id);
        AddActorEvents();
        UpdateInfo();

        //成员在战斗中，则跟随岛屿，否则跟随成员
        if (Singleton<BattleManager>.Instance.IsInBattle(m_Actor.Id))
        {
            // The island is found through the parser for the actor's BattleIndex, whose config
            // gives the iso position of the entry tile.
            IBattleParser logic = Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex);
            MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(logic.Config.EntryIsoPosition);
            Singleton<CameraManager>.Instance.StartFollow(tile.gameObject, new Vector2(0.5f, 0.3f));
        }
        else
        {
            Singleton<CameraManager>.Instance.StartFollow(m_Actor.DisplayObject, new Vector2(0.5f, 0.3f));
        }
        // The new actor's home building is selected and shows its affect area until another actor
        // is chosen or the panel closes.
        if (m_Actor.Home > 0)
        {
            BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Actor.Home);
            if (proxy != null)
            {
                proxy.IsShowAffectArea = true;
                proxy.IsSelectBuild = true;
            }
        }
    }

    /// <summary>
    /// Full repaint: calls each property handler with a null listener, which works because none of
    /// them read their arguments.
    /// </summary>
    private void UpdateInfo()
    {
        RefreshBaseInfo();

        NameChangeHandler(null);
        LevelChangeHandler(null);
        GoldChangeHandler(null);
        EnergyChangeHandler(null);
        HealthChangeHandler(null);
        SatiationChangeHandler(null);
        RecreationChangeHandler(null);
        HappinessChangeHandler(null);
        EquipChangeHandler(null);
        BehaviorChangeHandler(null);

        // The sex icons are set only here; a sex other than Male or Female leaves both icons as
        // they were.
        switch (m_Actor.ResidentVo.Sex)
        {
            case SexType.Male:
                m_SexMale.SetActive(true);
                m_SexFemale.SetActive(false);
                break;
            case SexType.Female:
                m_SexMale.SetActive(false);
                m_SexFemale.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Traits and skin are redrawn only when the actor changes, never from property events.
    /// </summary>
    private void RefreshBaseInfo()
    {
        // The loop runs over the label count, so the actor needs at least three natures; any
        // natures beyond the third are not shown.
        int length = m_Talents.Count;
        for (int i = 0; i < length; i++)
        {
            Text comp = m_Talents[i];
            Actor.NatureConfigLO natureConfig = m_Actor.Natures[i];
            comp.text = natureConfig.Name;
            // A GainType other than these three leaves the colour from the previous actor.
            switch (natureConfig.EffectType)
            {
                case GainType.Normal:
                    comp.color = Color.white;
                    break;
                case GainType.Good:
                    comp.color = UsefulNatureColor;
                    break;
                case GainType.Bad:
                    comp.color = HarmfulNatureColor;
                    break;
            }
            TooltipBinder tooltip = m_TalentTooltips[i];
            tooltip.Type = TooltipType.Text;
            tooltip.Tooltip = natureConfig.Desc;
        }

        // A skin from the previous actor goes back to the pool before a new one is taken, so at
        // most one skin from this panel sits under m_ActorTransform.
        if (m_Skin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_Skin);
            m_Skin = null;
        }

        if (m_Skin == null)
        {
            m_Skin = Singleton<PoolManager>.Instance.Impl<ResidentActorSkin>();
            // The skin is built from the actor's skin data and parented under the panel's actor
            // container.
            m_Skin.Init(m_Actor.GetSkinVo<ResidentSkinVo>(), PrefabSubFolderName.ActorSkinRoots, m_ActorTransform);
            m_Skin.Scale = 35;
            // Layer 5 is Unity's built-in UI layer.
            m_Skin.Layer = 5;
            m_Skin.SortLayerName = "UI";
            m_Skin.SortingOrder = LayerSort + 1;
            m_Skin.Visible = true;
        }
    }

    /// <summary>
    /// Called by the base class on sort updates; it keeps the skin on the UI sorting layer at
    /// LayerSort + 1, one step above the panel.
    /// </summary>
    protected override void SortUpdateHandler()
    {
        if (m_Skin != null)
        {
            m_Skin.SortLayerName = "UI";
            m_Skin.SortingOrder = LayerSort + 1;
        }
    }

    private void NameChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        m_NameText.text = m_Actor.Name;
    }

    /// <summary>
    /// Updates the existing skin in place from the actor's RiskerVo skin data; it runs only from
    /// the Skin event, not from UpdateInfo.
    /// </summary>
    private void SkinChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        if (m_Skin != null && m_Actor != null)
        {
            m_Skin.UpdateSkin(m_Actor.RiskerVo.SkinVo);
        }
    }

    /// <summary>
    /// The format is current(base): an ability of 120 on a base of 100 shows as 120(100). The
    /// handler also refreshes the level text, which shows the level number.
    /// </summary>
    private void LevelChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        m_BattleAbilityText.text = m_Actor.ProVo.BattleAbility + "(" + m_Actor.BaseProVo.BaseBattleAbility + ")";
        m_ExploreAbilityText.text = m_Actor.ProVo.ExploreAbility + "(" + m_Actor.BaseProVo.BaseExploreAbility + ")";
        m_WorkAbilityText.text = m_Actor.ProVo.WorkAbility + "(" + m_Actor.BaseProVo.BaseWorkAbility + ")";
        m_ResearchAbilityText.text = m_Actor.ProVo.ResearchAbility + "(" + m_Actor.BaseProVo.BaseResearchAbility + ")";

        ExpChangeHandler(null);
    }

    /// <summary>
    /// A TotalExp of zero or less is shown as MAX and also avoids a division by zero. Otherwise the
    /// percentage is rounded to two decimals: level 5 with Exp 1 of TotalExp 3 gives 33.333... and
    /// shows as 5(33.33%).
    /// </summary>
    private void ExpChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        if (m_Actor.TotalExp <= 0)
        {
            m_LevelText.text = m_Actor.Level + "(MAX)";
        }
        else
        {
            float value = ((float)m_Actor.Exp / m_Actor.TotalExp) * 100;
            m_LevelText.text = m_Actor.Level + "(" + Math.Round(value, 2) + "%)";
        }
    }

    private void GoldChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        m_GoldText.text = m_Actor.Gold.ToString();
    }

    /// <summary>
    /// Four colour bands with exclusive lower bounds: above 75 green, above 50 blue, above 25
    /// purple, otherwise red. So exactly 75 is blue and exactly 25 is red.
    /// </summary>
    private void EnergyChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        if (m_Actor.Energy > 75)
        {
            m_EnergyText.color = QualityUtils.GetColor(QualityType.Green);
        }
        else if (m_Actor.Energy > 50)
        {
            m_EnergyText.color = QualityUtils.GetColor(QualityType.Blue);
        }
        else if (m_Actor.Energy > 25)
        {
            m_EnergyText.color = QualityUtils.GetColor(QualityType.Purple);
        }
        else
        {
            m_EnergyText.color = QualityUtils.GetColor(QualityType.Red);
        }
        m_EnergyText.text = m_Actor.Energy.ToString();
    }

    /// <summary>
    /// Same four bands as energy, applied to health.
    /// </summary>
    private void HealthChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        if (m_Actor.Health > 75)
        {
            m_HealthText.color = QualityUtils.GetColor(QualityType.Green);
        }
        else if (m_Actor.Health > 50)
        {
            m_HealthText.color = QualityUtils.GetColor(QualityType.Blue);
        }
        else if (m_Actor.Health > 25)
        {
            m_HealthText.color = QualityUtils.GetColor(QualityType.Purple);
        }
        else
        {
            m_HealthText.color = QualityUtils.GetColor(QualityType.Red);
        }
        m_HealthText.text = m_Actor.Health.ToString();
    }

    /// <summary>
    /// Same bands again, for satiation.
    /// </summary>
    private void SatiationChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        if (m_Actor.Satiation > 75)
        {
            m_SatiationText.color = QualityUtils.GetColor(QualityType.Green);
        }
        else if (m_Actor.Satiation > 50)
        {
            m_SatiationText.color = QualityUtils.GetColor(QualityType.Blue);
        }
        else if (m_Actor.Satiation > 25)
        {
            m_SatiationText.color = QualityUtils.GetColor(QualityType.Purple);
        }
        else
        {
            m_SatiationText.color = QualityUtils.GetColor(QualityType.Red);
        }
        m_SatiationText.text = m_Actor.Satiation.ToString();
    }

    /// <summary>
    /// Same bands again, for recreation.
    /// </summary>
    private void RecreationChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        if (m_Actor.Recreation > 75)
        {
            m_RecreationText.color = QualityUtils.GetColor(QualityType.Green);
        }
        else if (m_Actor.Recreation > 50)
        {
            m_RecreationText.color = QualityUtils.GetColor(QualityType.Blue);
        }
        else if (m_Actor.Recreation > 25)
        {
            m_RecreationText.color = QualityUtils.GetColor(QualityType.Purple);
        }
        else
        {
            m_RecreationText.color = QualityUtils.GetColor(QualityType.Red);
        }
        m_RecreationText.text = m_Actor.Recreation.ToString();
    }

    /// <summary>
    /// Mood is coloured against the model's base happiness: above it green, below it red, equal to
    /// it white. With a base of 50, a mood of 60 is green and 50 is white.
    /// </summary>
    private void HappinessChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        int happiness = m_Actor.Happiness;
        m_HappinessText.text = happiness.ToString();
        if (happiness > Model<RiskerModel, RiskerModelEvent>.Instance.RiskerBaseHappiness)
        {
            m_HappinessText.color = QualityUtils.GetColor(QualityType.Green);
        }
        else if (happiness < Model<RiskerModel, RiskerModelEvent>.Instance.RiskerBaseHappiness)
        {
            m_HappinessText.color = QualityUtils.GetColor(QualityType.Red);
        }
        else
        {
            m_HappinessText.color = QualityUtils.GetColor(QualityType.White);
        }
    }

    /// <summary>
    /// Reopens all seven slots on any equipment change, not only the slot that changed.
    /// </summary>
    private void EquipChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        m_WeaponItem.Open(m_Actor.GetUsingEquip(ItemType.Weapon));
        m_HatItem.Open(m_Actor.GetUsingEquip(ItemType.Hat));
        m_CoatItem.Open(m_Actor.GetUsingEquip(ItemType.Coat));
        m_GloveItem.Open(m_Actor.GetUsingEquip(ItemType.Glove));
        m_ShoeItem.Open(m_Actor.GetUsingEquip(ItemType.Shoe));
        m_NecklaceItem.Open(m_Actor.GetUsingEquip(ItemType.Necklace));
        m_RingItem.Open(m_Actor.GetUsingEquip(ItemType.Ring));
    }

    /// <summary>
    /// Falling and idle states use fixed localised strings, and every other state shows the idea
    /// handler's own description. With no actor or no idea handler, the text shows idle.
    /// </summary>
    private void BehaviorChangeHandler(IEventListener<ActorProType> target, object args = null)
    {
        if (m_Actor != null && m_Actor.IdeaHandler != null)
        {
            switch (m_Actor.IdeaStateType)
            {
                case IdeaStateType.FallDown: m_BehaviorDescText.text = LaMgr.GetLa("Behaviour_FallDown"); break;
                case IdeaStateType.Null:
                case IdeaStateType.Reset: m_BehaviorDescText.text = LaMgr.GetLa("Behaviour_Idle"); break;
                default: m_BehaviorDescText.text = m_Actor.IdeaHandler.BehaviourDesc; break;
            }
        }
        else
        {
            m_BehaviorDescText.text = LaMgr.GetLa("Behaviour_Idle");
        }
    }

    #region Event
    /// <summary>
    /// Subscribes the twelve property handlers to the current actor. It must be paired with
    /// RemoveActorEvents on the same actor, which ResetActor does before it replaces m_Actor.
    /// </summary>
    private void AddActorEvents()
    {
        if (m_Actor != null)
        {
            m_Actor.AddEventListener(ActorProType.Name, NameChangeHandler);
            m_Actor.AddEventListener(ActorProType.Skin, SkinChangeHandler);
            m_Actor.AddEventListener(ActorProType.Level, LevelChangeHandler);
            m_Actor.AddEventListener(ActorProType.Exp, ExpChangeHandler);
            m_Actor.AddEventListener(ActorProType.Gold, GoldChangeHandler);
            m_Actor.AddEventListener(ActorProType.Energy, EnergyChangeHandler);
            m_Actor.AddEventListener(ActorProType.Health, HealthChangeHandler);
            m_Actor.AddEventListener(ActorProType.Satiation, SatiationChangeHandler);
            m_Actor.AddEventListener(ActorProType.Recreation, RecreationChangeHandler);
            m_Actor.AddEventListener(ActorProType.Happiness, HappinessChangeHandler);
            m_Actor.AddEventListener(ActorProType.UpdateEquipEvent, EquipChangeHandler);
            m_Actor.AddEventListener(ActorProType.UpdateBehavior, BehaviorChangeHandler);
        }
    }

    /// <summary>
    /// Unsubscribes the same twelve handlers; this set must mirror AddActorEvents so no listener
    /// stays on an actor the panel has left.
    /// </summary>
    private void RemoveActorEvents()
    {
        if (m_Actor != null)
        {
            m_Actor.RemoveEventListener(ActorProType.Name, NameChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Skin, SkinChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Level, LevelChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Exp, ExpChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Gold, GoldChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Energy, EnergyChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Health, HealthChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Satiation, SatiationChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Recreation, RecreationChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.Happiness, HappinessChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.UpdateEquipEvent, EquipChangeHandler);
            m_Actor.RemoveEventListener(ActorProType.UpdateBehavior, BehaviorChangeHandler);
        }
    }

    /// <summary>
    /// Button handlers are set by assignment, so repeated calls replace them instead of stacking
    /// them.
    /// </summary>
    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBtn.gameObject, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_ExpelBtnBtn.gameObject, "Click_MapDown").onClick = ExpelClickHandler;
        UIEventListener.Get(m_RenameBtn.gameObject, "Click_MapDown").onClick = RenameClickHandler;
        // Does nothing while m_Actor is null.
        AddActorEvents();
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_ExpelBtnBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_RenameBtn.gameObject, "Click_MapDown").onClick = null;
        RemoveActorEvents();
    }

    /// <summary>
    /// Asks for confirmation first. The id and name go to the alert as arguments, so the confirm
    /// step does not depend on m_Actor, which Close clears.
    /// </summary>
    private void ExpelClickHandler(PointerEventData pData)
    {
        string content = LaMgr.GetLa("Resident_Alert_Kick");
        // %name% in the localised text is replaced by the actor's name.
        content = StringUtils.ReplaceStr(content, "%name%", m_Actor.Name);
        AlertPanel.Alert(AlertPanelType.YesOrNo, content, TextAnchor.MiddleCenter).AddSureHandler(SureToExpelActorHandler, m_Actor.Id, m_Actor.Name);
    }

    private void RenameClickHandler(PointerEventData pData)
    {
        if (m_Actor != null)
        {
            // RenamePanel receives the actor id.
            Singleton<UIManager>.Instance.Open(typeof(RenamePanel), new object[] { m_Actor.Id });
        }
    }

    /// <summary>
    /// args come from AddSureHandler in ExpelClickHandler, with the id first and the name second.
    /// The panel closes first, which nulls m_Actor, so only these captured values are used after
    /// that.
    /// </summary>
    private void SureToExpelActorHandler(object[] args)
    {
        long actorId = (long)args[0];
        string actorName = (string)args[1];
        CloseHandler(null);
        Model<RiskerModel, RiskerModelEvent>.Instance.ExpelResident(actorId);

        string popContent = LaMgr.GetLa("Resident_Pop_Expelled");
        popContent = StringUtils.ReplaceStr(popContent, "%name%", actorName);

        Singleton<PopMgr>.Instance.Show(popContent);
    }

    /// <summary>
    /// Closes through UIManager with isDestroy set to false, so the panel is not destroyed.
    /// </summary>
    private void CloseHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(typeof(ActorPanel), false);
    }

    /// <summary>
    /// Undoes what ResetActor set up: it stops the camera follow, returns the skin to the pool and
    /// clears the home building highlight before dropping the actor reference.
    /// </summary>
    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);

        Singleton<CameraManager>.Instance.StopFollow();

        if (m_Skin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_Skin);
            m_Skin = null;
        }

        if (m_Actor.Home > 0)
        {
            BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Actor.Home);
            if (proxy != null)
            {
                proxy.IsShowAffectArea = false;
                proxy.IsSelectBuild = false;
            }
        }

        m_Actor = null;
    }
    #endregion
    #endregion
}
