/*
 * Renders one defense tech entry: its name and level, a pooled building skin, the current and
 * next-level values of five stats, the gold and research upgrade costs, and either an upgrade
 * button or a max-level or locked message. Open takes the config, the sorting layer name and the
 * sorting order from its arguments, fills in the costs, then runs the upgrade handler once with
 * its own id. Wallet events recolour the costs and recompute whether the player can pay. An
 * Upgrade event for this id rebuilds the skin and the stat texts. The skin and the cost info come
 * from PoolManager, and Hide returns both.
 */
using System;
using Defense;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DefenseUpgradeSubPanel : SubPanel
{
	/// <summary>
	/// Cost text colours: gold and research each have their own colour when the player can pay, and
	/// both switch to NotEnoughColor when the player cannot.
	/// </summary>
	private static readonly Color GoldNormalColor = new Color(1f, 0.866f, 0f);

	private static readonly Color ResearchNormalColor = new Color(0.427f, 1f, 0f);

	private static readonly Color NotEnoughColor = new Color(1f, 0.23f, 0f);

	private DefenseTechConfigLO m_Lo;

	private string m_SortLayerName;

	private int m_SortingOrder;

	private Transform m_BuildSkinContainer;

	private Text m_NameText;

	private ImageGrayFx m_ImageGrayFx;

	private Text m_NowHpText;

	private Text m_NextHpText;

	private GameObject m_NextHpArrow;

	private Text m_NowAtkText;

	private Text m_NextAtkText;

	private GameObject m_NextAtkArrow;

	private Text m_NowDefText;

	private Text m_NextDefText;

	private GameObject m_NextDefArrow;

	private Text m_NowMaintainText;

	private Text m_NextMaintainText;

	private GameObject m_NextMaintainArrow;

	private Text m_NowRepairText;

	private Text m_NextRepairText;

	private GameObject m_NextRepairArrow;

	private GameObject m_UpgradeBtn;

	private Text m_UpgradeGoldValueText;

	private Text m_UpgradeResearchValueText;

	private Text m_LockDescText;

	private Text m_MaxLevelDescText;

	private BuildSkin m_Skin;

	private RewardList m_CostInfo;

	/// <summary>
	/// The level for which m_CostInfo and the two parsers were built. Hide resets it to 0.
	/// </summary>
	private int m_Level;

	private IRewardParser m_GoldRewardParser;

	private IRewardParser m_ResearchRewardParser;

	/// <summary>
	/// Set by CurrencyUpdateHandler and read by ClickHandler to choose between upgrading and
	/// showing the "not enough resources" popup.
	/// </summary>
	private bool m_IsEnoughCost;

	public DefenseTechConfigLO Lo => m_Lo;

	protected override void Init()
	{
		base.Init();
		m_ImageGrayFx = opLogicBase.GetComponent<ImageGrayFx>("BuildInfo");
		m_NameText = opLogicBase.GetGameObject("TechNameText").GetComponent<Text>();
		m_BuildSkinContainer = opLogicBase.GetGameObject("BuildSkinContainer").transform;
		m_NowHpText = opLogicBase.GetComponent<Text>("HpNowValue");
		m_NextHpText = opLogicBase.GetComponent<Text>("HpNextValue");
		m_NextHpArrow = opLogicBase.GetGameObject("HpArrow");
		m_NowAtkText = opLogicBase.GetComponent<Text>("AtkNowValue");
		m_NextAtkText = opLogicBase.GetComponent<Text>("AtkNextValue");
		m_NextAtkArrow = opLogicBase.GetGameObject("AtkArrow");
		m_NowDefText = opLogicBase.GetComponent<Text>("DefNowValue");
		m_NextDefText = opLogicBase.GetComponent<Text>("DefNextValue");
		m_NextDefArrow = opLogicBase.GetGameObject("DefArrow");
		m_NowMaintainText = opLogicBase.GetComponent<Text>("MaintainNowValue");
		m_NextMaintainText = opLogicBase.GetComponent<Text>("MaintainNextValue");
		m_NextMaintainArrow = opLogicBase.GetGameObject("MaintainArrow");
		m_NowRepairText = opLogicBase.GetComponent<Text>("RepairNowValue");
		m_NextRepairText = opLogicBase.GetComponent<Text>("RepairNextValue");
		m_NextRepairArrow = opLogicBase.GetGameObject("RepairArrow");
		m_UpgradeBtn = opLogicBase.GetGameObject("UpgradeBtn");
		m_UpgradeGoldValueText = opLogicBase.GetComponent<Text>("UpgradeGoldText");
		m_UpgradeResearchValueText = opLogicBase.GetComponent<Text>("UpgradeResearchText");
		m_LockDescText = opLogicBase.GetComponent<Text>("LockDesc");
		m_MaxLevelDescText = opLogicBase.GetComponent<Text>("MaxLevelDesc");
	}

	public override void Open(params object[] arg)
	{
		// Expected argument layout: [0] the tech config, [1] the sorting layer name, [2] the
		// sorting order as an int. The casts throw on other types, and these values must be set
		// before the handlers below use them.
		m_Lo = (DefenseTechConfigLO)arg[0];
		m_SortLayerName = (string)arg[1];
		m_SortingOrder = (int)arg[2];
		base.Open(arg);
		CurrencyUpdateHandler();
		// Passing this entry's own id makes the id check in UpgradeEventHandler pass, so the first
		// fill happens here.
		UpgradeEventHandler(null, m_Lo.id);
	}

	/// <summary>
	/// The values are stored so that a skin created later by UpgradeEventHandler uses them, and
	/// they are applied at once to a skin that already exists.
	/// </summary>
	public void UpdateSortHandler(string sortLayerName, int sortingOrder)
	{
		m_SortLayerName = sortLayerName;
		m_SortingOrder = sortingOrder;
		if (m_Skin != null)
		{
			m_Skin.SortLayerName = m_SortLayerName;
			m_Skin.SortingOrder = m_SortingOrder;
		}
	}

	protected override void AddEvent()
	{
		base.AddEvent();
		Model<MapModel, MapModelEventType>.Instance.AddEventListener(MapModelEventType.MapPartChange, MapPartUpdateHandler);
		Model<DefenseModel, DefenseModelEventType>.Instance.AddEventListener(DefenseModelEventType.Upgrade, UpgradeEventHandler);
		Model<WalletModel, WalletModelEvent>.Instance.AddEventListener(WalletModelEvent.GoldUpdate, CurrencyUpdateHandler);
		Model<WalletModel, WalletModelEvent>.Instance.AddEventListener(WalletModelEvent.ResearchUpdate, CurrencyUpdateHandler);
		UIEventListener.Get(m_UpgradeBtn, "Click_MapDown").onClick = ClickHandler;
	}

	protected override void RemoveEvent()
	{
		Model<MapModel, MapModelEventType>.Instance.RemoveEventListener(MapModelEventType.MapPartChange, MapPartUpdateHandler);
		Model<DefenseModel, DefenseModelEventType>.Instance.RemoveEventListener(DefenseModelEventType.Upgrade, UpgradeEventHandler);
		Model<WalletModel, WalletModelEvent>.Instance.RemoveEventListener(WalletModelEvent.GoldUpdate, CurrencyUpdateHandler);
		Model<WalletModel, WalletModelEvent>.Instance.RemoveEventListener(WalletModelEvent.ResearchUpdate, CurrencyUpdateHandler);
		UIEventListener.Get(m_UpgradeBtn, "Click_MapDown").onClick = null;
		base.RemoveEvent();
	}

	private void CurrencyUpdateHandler(IEventListener<WalletModelEvent> target = null, object args = null)
	{
		int level = Model<DefenseModel, DefenseModelEventType>.Instance.GetLevel(m_Lo.id);
		// Cost info is rebuilt only when the level differs from the cached one. The parsers are
		// cleared before their RewardList goes back to the pool because they are taken from it.
		if (!m_Level.Equals(level))
		{
			m_Level = level;
			if (m_CostInfo != null)
			{
				m_GoldRewardParser = null;
				m_ResearchRewardParser = null;
				Singleton<PoolManager>.Instance.Recover(m_CostInfo);
				m_CostInfo = null;
			}
			// After the recovery above, m_CostInfo is null here whenever the level changed, so
			// this branch always runs in that case.
			if (m_CostInfo == null)
			{
				m_CostInfo = Model<DefenseModel, DefenseModelEventType>.Instance.GetUpgradeCostInfo(m_Lo.id, level);
				m_GoldRewardParser = m_CostInfo.GetSimpleParser(RewardType.Gold);
				m_ResearchRewardParser = m_CostInfo.GetSimpleParser(RewardType.Research);
			}
		}
		// Both flags start true, so a cost with no gold or no research part counts as affordable
		// for that currency. For example, a gold-only cost leaves num true, and the result depends
		// on gold alone.
		bool flag = true;
		if (m_GoldRewardParser != null)
		{
			m_UpgradeGoldValueText.text = StringUtils.GetSimpleValue(m_GoldRewardParser.Amount);
			flag = m_GoldRewardParser.CheckEnoughCost();
			if (flag)
			{
				m_UpgradeGoldValueText.color = GoldNormalColor;
			}
			else
			{
				m_UpgradeGoldValueText.color = NotEnoughColor;
			}
		}
		bool num = true;
		if (m_ResearchRewardParser != null)
		{
			m_UpgradeResearchValueText.text = StringUtils.GetSimpleValue(m_ResearchRewardParser.Amount);
			num = m_ResearchRewardParser.CheckEnoughCost();
			if (num)
			{
				m_UpgradeResearchValueText.color = ResearchNormalColor;
			}
			else
			{
				m_UpgradeResearchValueText.color = NotEnoughColor;
			}
		}
		m_IsEnoughCost = flag && num;
	}

	private void MapPartUpdateHandler(IEventListener<MapModelEventType> target, object args)
	{
	}

	private void UpgradeEventHandler(IEventListener<DefenseModelEventType> target, object args)
	{
		// The argument is a boxed tech id, and upgrades of other techs are ignored.
		if (!((int)args).Equals(m_Lo.id))
		{
			return;
		}
		int level = Model<DefenseModel, DefenseModelEventType>.Instance.GetLevel(m_Lo.id);
		bool flag = level >= Model<DefenseModel, DefenseModelEventType>.Instance.GetMaxLevel();
		// The next-level column is clamped at the maximum. With a maximum of 10, level 3 shows 4
		// as the next level, while level 10 shows 10 in both columns.
		int level2 = (flag ? level : (level + 1));
		m_NameText.text = $"{m_Lo.Name} Lv.{level}";
		// The old skin goes back to the pool, so a fresh pooled skin is always taken and
		// initialised below.
		if (m_Skin != null)
		{
			Singleton<PoolManager>.Instance.Recover(m_Skin);
			m_Skin = null;
		}
		if (m_Skin == null)
		{
			m_Skin = Singleton<PoolManager>.Instance.Impl<BuildSkin>();
		}
		SkinVo skinVo = new SkinVo
		{
			PrefabName = m_Lo.PrefabName
		};
		m_Skin.Init(skinVo, PrefabSubFolderName.Builds, m_BuildSkinContainer);
		m_Skin.Layer = 5;
		m_Skin.SortLayerName = m_SortLayerName;
		m_Skin.SortingOrder = m_SortingOrder;
		m_Skin.Direction = DirectionType.RightDown;
		m_Skin.Scale = 160f;
		m_Skin.IsUnderMask = false;
		// The level config keyed by the current level gives the ExploreLevel that
		// MapPartEnableAmount must reach before this upgrade is offered.
		DefenseLevelConfigLO defenseLevelConfigLO = DefenseLevelConfigLO.Get(level);
		bool flag2 = Model<DefenseModel, DefenseModelEventType>.Instance.IsUnlock(m_Lo.id);
		bool flag3 = Singleton<MapManager>.Instance.MapPartEnableAmount >= defenseLevelConfigLO.ExploreLevel;
		if (flag2)
		{
			m_Skin.IsGray = false;
			m_ImageGrayFx.enabled = false;
			m_NextHpArrow.SetActive(value: true);
			m_NextHpText.gameObject.SetActive(value: true);
			m_NextAtkArrow.SetActive(value: true);
			m_NextAtkText.gameObject.SetActive(value: true);
			m_NextDefArrow.SetActive(value: true);
			m_NextDefText.gameObject.SetActive(value: true);
			m_NextMaintainArrow.SetActive(value: true);
			m_NextMaintainText.gameObject.SetActive(value: true);
			m_NextRepairArrow.SetActive(value: true);
			m_NextRepairText.gameObject.SetActive(value: true);
			// The button is shown first, then hidden again by the max-level or map-requirement
			// branch.
			m_UpgradeBtn.SetActive(value: true);
			if (flag)
			{
				m_UpgradeBtn.SetActive(value: false);
				m_MaxLevelDescText.gameObject.SetActive(value: true);
				m_LockDescText.gameObject.SetActive(value: false);
			}
			else if (!flag3)
			{
				m_UpgradeBtn.SetActive(value: false);
				m_MaxLevelDescText.gameObject.SetActive(value: false);
				m_LockDescText.gameObject.SetActive(value: true);
				m_LockDescText.text = string.Concat(LaMgr.GetLa("DefenseUpgradePanel_LockLevelDesc"), ">", defenseLevelConfigLO.ExploreLevel);
			}
			else
			{
				m_UpgradeBtn.SetActive(value: true);
				m_MaxLevelDescText.gameObject.SetActive(value: false);
				m_LockDescText.gameObject.SetActive(value: false);
			}
		}
		else
		{
			m_Skin.IsGray = true;
			m_ImageGrayFx.enabled = true;
			m_NextHpArrow.SetActive(value: false);
			m_NextHpText.gameObject.SetActive(value: false);
			m_NextAtkArrow.SetActive(value: false);
			m_NextAtkText.gameObject.SetActive(value: false);
			m_NextDefArrow.SetActive(value: false);
			m_NextDefText.gameObject.SetActive(value: false);
			m_NextMaintainArrow.SetActive(value: false);
			m_NextMaintainText.gameObject.SetActive(value: false);
			m_NextRepairArrow.SetActive(value: false);
			m_NextRepairText.gameObject.SetActive(value: false);
			m_UpgradeBtn.SetActive(value: false);
			m_UpgradeBtn.SetActive(value: false);
			m_MaxLevelDescText.gameObject.SetActive(value: false);
			m_LockDescText.gameObject.SetActive(value: true);
			m_LockDescText.text = LaMgr.GetLa("DefenseUpgradePanel_LockDesc");
		}
		// Both columns are written in every state, including when the next-level column is hidden.
		m_NowHpText.text = GetPro(DefenseBuildProType.Hp, level);
		m_NextHpText.text = GetPro(DefenseBuildProType.Hp, level2);
		m_NowAtkText.text = GetPro(DefenseBuildProType.Atk, level);
		m_NextAtkText.text = GetPro(DefenseBuildProType.Atk, level2);
		m_NowDefText.text = GetPro(DefenseBuildProType.Def, level);
		m_NextDefText.text = GetPro(DefenseBuildProType.Def, level2);
		m_NowMaintainText.text = GetPro(DefenseBuildProType.Maintain, level);
		m_NextMaintainText.text = GetPro(DefenseBuildProType.Maintain, level2);
		m_NowRepairText.text = GetPro(DefenseBuildProType.Repair, level);
		m_NextRepairText.text = GetPro(DefenseBuildProType.Repair, level2);
	}

	/// <summary>
	/// Looks up the stat value in BattleModel by this tech's building type, the stat type and the
	/// level, then formats it with GetSimpleValue.
	/// </summary>
	private string GetPro(DefenseBuildProType type, int level)
	{
		float buildPro = Model<BattleModel, BaseModelEvent>.Instance.GetBuildPro(m_Lo.Type, type, level);
		return StringUtils.GetSimpleValue(buildPro);
	}

	private void ClickHandler(PointerEventData data)
	{
		// m_IsEnoughCost holds the result from the last CurrencyUpdateHandler run. On success the
		// tech is raised by exactly one level.
		if (m_IsEnoughCost)
		{
			Model<DefenseModel, DefenseModelEventType>.Instance.AddLevel(m_Lo.id, 1);
		}
		else
		{
			Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Defense_Pop_NotEnoughResUpgrade"));
		}
	}

	/// <summary>
	/// Returns the pooled skin and cost info and resets m_Level to 0, so the next Open rebuilds the
	/// costs whenever the level differs from 0.
	/// </summary>
	public override void Hide()
	{
		if (m_Skin != null)
		{
			Singleton<PoolManager>.Instance.Recover(m_Skin);
			m_Skin = null;
		}
		m_Level = 0;
		m_GoldRewardParser = null;
		m_ResearchRewardParser = null;
		if (m_CostInfo != null)
		{
			Singleton<PoolManager>.Instance.Recover(m_CostInfo);
			m_CostInfo = null;
		}
		base.Hide();
	}
}
