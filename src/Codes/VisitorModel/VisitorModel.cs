/*
 * Keeps the saved town and visitor-group state and runs town explorations through BattleManager.
 * InitModelCacheData loads or seeds that state and reads settings, and must run before Init, which
 * restarts explorations whose battle config came back from the save. The public CreateBattle
 * charges gold, builds a BattleConfigVo with generated events and hands it to BattleManager.
 * BattleCompleteHandler then rewards and unlocks the town on victory, or only drops the config
 * otherwise. Visitor groups are made per hotel, each with a bus and visitors, and are removed
 * together with their map units; SaveCacheData writes live map positions back before saving.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Newtonsoft.Json;

using Common;
using Visitor;
using Actor;

public class VisitorModel: Model<VisitorModel, VisitorModelEventType> {
	public override string ModelName => "VisitorModel";

	/// <summary>
	/// Saved state. It is null after ClearCacheData until InitModelCacheData reloads it, and every
	/// member except RemoveVisitorGroup dereferences it without a null check.
	/// </summary>
	private VisitorModelVo m_ModelVo;
	/// <summary>
	/// Friendship tiers in config order. Each lookup picks the first tier whose CompareValue is at
	/// least the given value and falls back to the last tier. The list is parsed once and kept
	/// across ClearCacheData.
	/// </summary>
	private List<FriendshipDescVo> m_FriendshipDesc;
	private int m_AddFriendshipPerVisit;
	private int m_VisitorShoppingLimit;
	private float m_VisitorBusMoveSpeed;

	public override void InitModelCacheData() {
		m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<VisitorModelVo>(ModelName);

		// With no save yet, one locked TownVo with zero friendship is seeded for every configured
		// town key; an existing save is used as loaded.
		if (m_ModelVo == null) {
			m_ModelVo = new VisitorModelVo();
			var tree = TownConfigLO.Dictionary.GetEnumerator();

			while (tree.MoveNext()) {
				var vo = new TownVo();
				vo.Id = tree.Current.Key;
				vo.Friendship = 0;
				vo.IsUnlock = false;
				m_ModelVo.TownStore.Add(vo.Id, vo);
			}
		}

		if (m_FriendshipDesc == null) {
			m_FriendshipDesc = new List<FriendshipDescVo>();
			// Each object carries string fields Value (tier bound), La (text key resolved by
			// LaMgr) and Time (cool time); Time is parsed with InvariantCulture so the decimal
			// point is read the same on every device locale.
			var list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(GameSettingLO.Get("Visitor_FriendshipLevels").Content);
			var len = list.Count;

			for (int i = 0; i < len; i++) {
				var dic = list[i];
				var vo = new FriendshipDescVo();
				vo.CompareValue = int.Parse(dic["Value"]);
				vo.Desc = LaMgr.GetLa(dic["La"]);
				vo.CoolTime = float.Parse(dic["Time"], System.Globalization.CultureInfo.InvariantCulture);
				m_FriendshipDesc.Add(vo);
			}
		}

		// These scalar settings are re-read on every init, unlike the friendship tiers.
		var setting = GameSettingLO.Get("Visitor_ShoppingCount");
		m_VisitorShoppingLimit = int.Parse(setting.Content);

		setting = GameSettingLO.Get("Visitor_PerVisitAddFriendship");
		m_AddFriendshipPerVisit = int.Parse(setting.Content);

		setting = GameSettingLO.Get("Visitor_BusMoveSpeed");
		m_VisitorBusMoveSpeed = float.Parse(setting.Content, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Call after InitModelCacheData. It restarts a battle for each town whose ConfigVo survived in
	/// the save; the private overload gets false here, so restored runs write no order log.
	/// </summary>
	public void Init() {
		var tree = m_ModelVo.TownStore.GetEnumerator();

		while (tree.MoveNext()) {
			if (tree.Current.Value.ConfigVo != null) {
				CreateBattle(tree.Current.Value, false);
			}
		}
	}

	/// <summary>
	/// 是否有任一探索任务
	/// </summary>
	public bool HasAnyBattleTask() {
		// A town with a non-null ConfigVo counts as having an exploration running.
		var tag = false;
		var tree = m_ModelVo.TownStore.GetEnumerator();

		while (tree.MoveNext()) {
			if (tree.Current.Value.ConfigVo != null) {
				tag = true;
				break;
			}
		}

		return tag;
	}

	public TownVo GetTownVo(int id) {
		var vo = m_ModelVo.TownStore.ContainsKey(id) ? m_ModelVo.TownStore[id] : null;
		return vo;
	}

	/// <summary>
	/// Returns the parser of the first running exploration in dictionary enumeration order, or null
	/// when none runs.
	/// </summary>
	public IBattleParser GetAnyBattleParser() {
		IBattleParser parser = null;
		var tree = m_ModelVo.TownStore.GetEnumerator();

		while (tree.MoveNext()) {
			if (tree.Current.Value.ConfigVo != null) {
				parser = Singleton<BattleManager>.Instance.GetParser(tree.Current.Value.ConfigVo.Index);
				break;
			}
		}

		return parser;
	}

	/// <summary>
	/// First unlocked town in enumeration order, or null when none is unlocked.
	/// </summary>
	public TownVo GetAnyUnlockTownVo() {
		TownVo vo = null;
		var tree = m_ModelVo.TownStore.GetEnumerator();

		while (tree.MoveNext()) {
			if (tree.Current.Value.IsUnlock) {
				vo = tree.Current.Value;
				break;
			}
		}

		return vo;
	}

	public int GetUnlockTownAmount() {
		var amount = 0;
		var tree = m_ModelVo.TownStore.GetEnumerator();

		while (tree.MoveNext()) {
			if (tree.Current.Value.IsUnlock) {
				amount++;
			}
		}

		return amount;
	}

	/// <summary>
	/// Checks run in this order: known town, at least one fighter, town not already exploring,
	/// enough gold. Each failure shows a pop-up and leaves state unchanged, and gold is deducted
	/// only after every check passes.
	/// </summary>
	public void CreateBattle(int id, List<long> fighters) {
		if (m_ModelVo.TownStore.ContainsKey(id) == false) {
			Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Visitor_Pop_InvalidTown"));
			return;
		}

		if (fighters == null || fighters.Count <= 0) {
			Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Visitor_Pop_NoUnit"));
			return;
		}

		var vo = m_ModelVo.TownStore[id];

		if (vo.ConfigVo != null) {
			Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Visitor_Pop_IsExploring"));
			return;
		}

		var ruleLo = TownConfigLO.Get(vo.Id);
		var costGold = Singleton<BattleManager>.Instance.GetBattleCost(fighters);

		if (Model<WalletModel, WalletModelEvent>.Instance.Gold < costGold) {
			Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
			return;
		}

		// Spending is logged as a negative cost. Spending exactly all the gold passes the check
		// above and writes 0, which lets WalletModel's Gold setter apply its aid rule.
		Model<WalletModel, WalletModelEvent>.Instance.Gold -= costGold;
		Model<UserModel, UserModelEventType>.Instance.AddOtherCostLog(-costGold);

		// The entry point is a random map edge in the town's configured direction. ConfigVo must
		// be set before the private CreateBattle runs, because that method returns early on null.
		vo.ConfigVo = GetBattleConfigVo(vo, fighters, Singleton<MapManager>.Instance.GetRandomDirEdge(ruleLo.Direction));
		CreateBattle(vo, true);

		var tip = LaMgr.GetLa("Visitor_Pop_StartExplore");
		var names = ColorUtils.SetTextColor(string.Format("[{0}]", ActorProUtils.GetActorsName(fighters, ",")), QualityUtils.GetColor(QualityType.Green));
		tip = StringUtils.ReplaceStr(tip, "%name%", names);
		Singleton<PopMgr>.Instance.Show(tip);
	}

	/// <summary>
	/// Registers vo.ConfigVo with BattleManager and stores the returned index, which
	/// GetAnyBattleParser later uses; the town id is passed so BattleCompleteHandler can map the
	/// result back. isInit is true only from the public overload, so only newly ordered
	/// explorations get the order log entry.
	/// </summary>
	private void CreateBattle(TownVo vo, bool isInit = false) {
		if (vo.ConfigVo == null) {
			return;
		}

		vo.ConfigVo.Index = Singleton<BattleManager>.Instance.CreateBattle(vo.ConfigVo, BattleCompleteHandler, vo.Id);

		DispatchEvent(VisitorModelEventType.ExploreStart, vo.Id);

		if (isInit) {
			var tip = LaMgr.GetLa("Explore_Pop_GetOrder");
			var names = ColorUtils.SetTextColor(ActorProUtils.GetActorsName(vo.Fighters, ","), "#FF9900");
			tip = StringUtils.ReplaceStr(tip, "%name%", names);
			Singleton<BattleManager>.Instance.AddBattleLog(vo.ConfigVo.Index, tip);
		}
	}

	/// <summary>
	/// Copies the fighters into the town. On the town's first exploration it builds the event list;
	/// on a later one it derives Killed from the enemies still listed. It returns a fresh config
	/// that references the town's Events list.
	/// </summary>
	private BattleConfigVo GetBattleConfigVo(TownVo vo, List<long> fighters, Vector2Int entryIsoPosition) {
		vo.Fighters = fighters.ToList();
		var ruleLo = TownConfigLO.Get(vo.Id);

		if (vo.Events == null) {
			var fillList = new List<float>();
			// Worked example: EventAmount 2 and Distance 800 give maxNode 8 and nodeDistance 100.
			// The loop fills 0, 100 … 600 (seven values), the two removals drop 0 and 100, 600
			// becomes the boss position, and 200 to 500 remain.
			var maxNode = ruleLo.EventAmount * 3 + 2;
			var nodeDistance = ruleLo.Distance / maxNode;

			while (fillList.Count < maxNode - 1) {
				fillList.Add(fillList.Count * nodeDistance);
			}

			// Dropping the first two slots keeps events away from the start of the route.
			fillList.RemoveAt(0);
			fillList.RemoveAt(0);
			// The last remaining slot is reserved for the boss event.
			var maxBattlePos = fillList[fillList.Count - 1];
			fillList.RemoveAt(fillList.Count - 1);

			// Random removal leaves exactly EventAmount slots for Enemy and Box events. Removal
			// keeps the order, so events consume the slots front to back in ascending distance.
			while (fillList.Count > ruleLo.EventAmount) {
				var rIndex = RandomUtils.GetRandom(0, fillList.Count - 1);
				fillList.RemoveAt(rIndex);
			}

			vo.Events = new List<BattleEventVo>();
			// typeList has EventAmount + 1 entries and the last is always Boss, so each of the
			// EventAmount slots left in fillList is used exactly once.
			var typeList = GetEventFillList(ruleLo);
			var len = typeList.Count;

			for (int i = 0; i < len; i++) {
				var type = typeList[i];
				var evtVo = new BattleEventVo();
				var enemies = new List<EnemyVo>();
				var distance = 0f;
				// -1 marks an event without a box reward; only Box events set it.
				var reward = -1;
				// All three templates are drawn for every event. Box uses the box template, Enemy
				// uses the monster template, and Boss uses both the monster and boss templates.
				var boxTempId = RandomUtils.GetRandomElm<int>(ruleLo.BoxTemplates);
				var monsterTempId = RandomUtils.GetRandomElm<int>(ruleLo.EnemyTemplates);
				var bossTempId = RandomUtils.GetRandomElm<int>(ruleLo.BossTemplates);
				var boxTempLo = MonsterTemplateConfigLO.Get(boxTempId);
				var monsterTempLo = MonsterTemplateConfigLO.Get(monsterTempId);
				var bossTempLo = MonsterTemplateConfigLO.Get(bossTempId);

				switch (type) {
				case ExplorePointEventType.Box:
					reward = ruleLo.BoxReward;
					enemies.AddRange(Singleton<BattleManager>.Instance.GetBoxList(1, boxTempLo.SkinPath, boxTempLo.Name, boxTempLo.Natures));
					distance = fillList[0];
					fillList.RemoveAt(0);
					break;
				case ExplorePointEventType.Enemy:
					enemies.AddRange(Singleton<BattleManager>.Instance.GetEnemyList(ruleLo.EnemyAmount, ruleLo.EnemyLevel, monsterTempLo.AtkRange, monsterTempLo.SkinPath, monsterTempLo.Name, monsterTempLo.IsReverse, monsterTempLo.Natures));
					distance = fillList[0];
					fillList.RemoveAt(0);
					break;
				case ExplorePointEventType.Boss:
					// A boss event holds a regular enemy squad plus the bosses, both at the town's
					// EnemyLevel.
					enemies.AddRange(Singleton<BattleManager>.Instance.GetEnemyList(ruleLo.EnemyAmount, ruleLo.EnemyLevel, monsterTempLo.AtkRange, monsterTempLo.SkinPath, monsterTempLo.Name, monsterTempLo.IsReverse, monsterTempLo.Natures));
					enemies.AddRange(Singleton<BattleManager>.Instance.GetBossList(ruleLo.BossAmount, ruleLo.EnemyLevel, monsterTempLo.AtkRange, bossTempLo.SkinPath, bossTempLo.Name, bossTempLo.IsReverse, bossTempLo.Natures));
					distance = maxBattlePos;
					break;
				}

				evtVo.Distance = distance;
				evtVo.Enemies = enemies;
				evtVo.BoxReward = reward;
				// MaxEnemy adds up across all events and stays on the TownVo for later resumed
				// runs.
				vo.MaxEnemy += enemies.Count;
				vo.Events.Add(evtVo);
			}
		}
		else {
			// For a resumed exploration, the enemies still in the stored events are the ones left.
			// For example, MaxEnemy 12 with 5 remaining gives Killed 7.
			var left = 0;
			var len = vo.Events.Count;

			for (int i = 0; i < len; i++) {
				var evtVo = vo.Events[i];
				left += evtVo.Enemies.Count;
			}

			vo.Killed = vo.MaxEnemy - left;
		}

		// Fighters is copied again, so the config and the TownVo hold separate lists; Events is
		// the town's own list, not a copy made here.
		return new BattleConfigVo() {
			Distance = ruleLo.Distance,
			Type = BattleType.ToTown,
			Fighters = fighters.ToList(),
			InBattleFighters = new(),
			RallyFighters = new(),
			Killed = vo.Killed,
			MaxEnemy = vo.MaxEnemy,
			MaxEvent = vo.Events.Count,
			MapTileName = ruleLo.Map,
			EntryIsoPosition = entryIsoPosition,
			Logs = new(),
			Events = vo.Events
		};
	}

	/// <summary>
	/// Builds EventAmount + 1 types, all Enemy with the last one Boss, then turns up to BoxAmount
	/// of the first EventAmount into Box at random distinct positions. For example, EventAmount 3
	/// with BoxAmount 1 may give Enemy, Box, Enemy, Boss; if BoxAmount is larger than EventAmount,
	/// the loop stops once positions run out.
	/// </summary>
	private List<ExplorePointEventType> GetEventFillList(TownConfigLO ruleLo) {
		var rList = new List<ExplorePointEventType>();

		for (int i = 0, len = ruleLo.EventAmount + 1; i < len; i++) {
			rList.Add(ExplorePointEventType.Enemy);
		}

		rList[rList.Count - 1] = ExplorePointEventType.Boss;

		if (ruleLo.BoxAmount > 0) {
			var boxLeft = ruleLo.BoxAmount;
			var pList = new List<int>();

			for (int i = 0; i < ruleLo.EventAmount; i++) {
				pList.Add(i);
			}

			while (boxLeft > 0 && pList.Count > 0) {
				var rIndex = RandomUtils.GetRandom(0, pList.Count - 1);
				rList[pList[rIndex]] = ExplorePointEventType.Box;
				pList.RemoveAt(rIndex);
				boxLeft--;
			}
		}

		return rList;
	}

	/// <summary>
	/// args[0] carries the town id handed to BattleManager.CreateBattle. Victory rewards and
	/// unlocks the town, while TeamWait and Failed only clear ConfigVo and leave Events, so the
	/// next order resumes with the remaining enemies. ExploreComplete is dispatched for every
	/// result, including types the switch ignores.
	/// </summary>
	private void BattleCompleteHandler(BattleResultType resultType, params object[] args) {
		var id = int.Parse(args[0].ToString());

		switch (resultType) {
		case BattleResultType.Victory:
			ExploreComplete(id);
			break;
		case BattleResultType.TeamWait:
		case BattleResultType.Failed:
			RemoveBattleConfig(id);
			break;
		}

		DispatchEvent(VisitorModelEventType.ExploreComplete, id);
	}

	/// <summary>
	/// Rewards go to the fighters in vo.ConfigVo, so this must run while the config is still set.
	/// Rewards and the hotel step need a non-empty PassReward; a known town is reset and unlocked
	/// in either case.
	/// </summary>
	public void ExploreComplete(int id) {
		if (m_ModelVo.TownStore.ContainsKey(id)) {
			var vo = m_ModelVo.TownStore[id];
			var ruleLo = TownConfigLO.Get(vo.Id);

			if (ruleLo != null && ruleLo.PassReward != null && ruleLo.PassReward.Count > 0) {
				var rewardList = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(ruleLo.PassReward);
				rewardList.WriteIn(vo.ConfigVo.Fighters);

				// For a town flagged IsFirst, every hotel without a job task (JobTask <= 0) gets
				// this town id as its task.
				if (ruleLo.IsFirst) {
					var hotelItems = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.Hotel);

					if (hotelItems != null && hotelItems.Count > 0) {
						for (int i = 0; i < hotelItems.Count; i++) {
							var item = hotelItems[i];

							if (item.Vo.JobTask <= 0) {
								item.SetJobTask(id);
							}
						}
					}
				}
			}

			// Friendship restarts at 0 on every completed exploration, including repeats.
			vo.ConfigVo = null;
			vo.Fighters = null;
			vo.IsUnlock = true;
			vo.Friendship = 0;
		}
	}

	public bool HasExploreTask(int id) {
		return m_ModelVo.TownStore.ContainsKey(id) && m_ModelVo.TownStore[id].ConfigVo != null;
	}

	public bool IsUnlock(int id) {
		return m_ModelVo.TownStore.ContainsKey(id) && m_ModelVo.TownStore[id].IsUnlock;
	}

	public void RemoveBattleConfig(int id) {
		if (m_ModelVo.TownStore.ContainsKey(id)) {
			m_ModelVo.TownStore[id].ConfigVo = null;
		}
	}

	/// <summary>
	/// Example with tiers 10, 50 and 100: value 30 returns the 50 tier, 100 returns the 100 tier,
	/// and 150 falls back to the last tier.
	/// </summary>
	public string GetFriendshipDesc(int value) {
		if (m_FriendshipDesc.Count > 0) {
			for (int i = 0; i < m_FriendshipDesc.Count; i++) {
				var vo = m_FriendshipDesc[i];

				if (value <= vo.CompareValue) {
					return vo.Desc;
				}
			}
		}

		return m_FriendshipDesc[m_FriendshipDesc.Count - 1].Desc;
	}

	/// <summary>
	/// Called with int.MaxValue, this returns the last tier's CompareValue, which AddFriendship
	/// uses as the friendship cap.
	/// </summary>
	public int GetFriendshipTotal(int value) {
		if (m_FriendshipDesc.Count > 0) {
			for (int i = 0; i < m_FriendshipDesc.Count; i++) {
				var vo = m_FriendshipDesc[i];

				if (value <= vo.CompareValue) {
					return vo.CompareValue;
				}
			}
		}

		return m_FriendshipDesc[m_FriendshipDesc.Count - 1].CompareValue;
	}

	/// <summary>
	/// The tier index is used as the quality level for the colour.
	/// </summary>
	public Color GetFriendshipQualityColor(int value) {
		if (m_FriendshipDesc.Count > 0) {
			for (int i = 0; i < m_FriendshipDesc.Count; i++) {
				var vo = m_FriendshipDesc[i];

				if (value <= vo.CompareValue) {
					return QualityUtils.GetColor(i);
				}
			}
		}

		return QualityUtils.GetColor(m_FriendshipDesc.Count - 1);
	}

	public bool HasVisitorGroup(long id) {
		return m_ModelVo.VisitorGroupStore.ContainsKey(id);
	}

	public VisitorGroupVo GetVisitorGroupVo(long id) {
		var vo = m_ModelVo.VisitorGroupStore.ContainsKey(id) ? m_ModelVo.VisitorGroupStore[id] : null;
		return vo;
	}

	/// <summary>
	/// There is one group per hotel id; a second call for the same hotel returns the existing group
	/// unchanged and ignores townId.
	/// </summary>
	public VisitorGroupVo CreateVisitorGroupVo(long hotelId, int townId) {
		if (m_ModelVo.VisitorGroupStore.ContainsKey(hotelId)) {
			return m_ModelVo.VisitorGroupStore[hotelId];
		}

		var townLO = TownConfigLO.Get(townId);
		var groupVo = new VisitorGroupVo();
		groupVo.Id = hotelId;
		groupVo.FromTown = townLO.id;

		var busVo = GetBusVo(townLO.Level, "VisitorBusSkin", "Bus");
		busVo.EntryIsoPosition = Singleton<MapManager>.Instance.GetRandomDirEdge(townLO.Direction);
		busVo.Position = Singleton<MapManager>.Instance.GetWorldPosition(busVo.EntryIsoPosition);
		busVo.FormTown = townLO.id;
		busVo.Hotel = hotelId;
		groupVo.Bus = busVo;

		// The visitor count is the base setting plus the player buff; a total of 0 or less creates
		// a group with no visitors.
		var amount = int.Parse(GameSettingLO.Get("Visitor_BusCarryActor").Content);
		amount += Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixValue(PlayerBuffType.VisitorAmount);

		for (int i = amount; i > 0; i--) {
			var visitor = GetNewVisitorVo(townLO.Level);
			visitor.FromTown = townLO.id;
			visitor.Hotel = hotelId;
			// Each visitor gets the hotel as both Hotel and Home, replacing the -1 default.
			visitor.Home = hotelId;
			groupVo.Visitors.Add(visitor);
			// The bus lists its passengers by actor id.
			busVo.EntryActors.Add(visitor.Id);
		}

		m_ModelVo.VisitorGroupStore.Add(groupVo.Id, groupVo);

		DispatchEvent(VisitorModelEventType.AddVisitorGroup);

		return groupVo;
	}

	/// <summary>
	/// Ids come from RiskerModel, so visitors share its actor id sequence. The skin's Id and Name
	/// are set to match the visitor's.
	/// </summary>
	public VisitorVo GetNewVisitorVo(int level = 1) {
		var vo = GetDefaultVisitorVo(level);
		vo.Id = Model<RiskerModel, RiskerModelEvent>.Instance.GetNewActorId();
		// GetRandom(0, 1) above 0 selects Female; otherwise Male is chosen.
		vo.Sex = RandomUtils.GetRandom(0, 1) > 0 ? SexType.Female : SexType.Male;
		vo.IdeaType = IdeaStateType.Visitor;
		vo.Level = level;
		vo.Exp = 0;
		vo.Name = "Visitor";
		vo.SkinVo = Model<RiskerModel, RiskerModelEvent>.Instance.GetVisitorSkinVo(vo.Sex);
		vo.SkinVo.Id = vo.Id;
		vo.SkinVo.Name = vo.Name;
		vo.Logs = new List<string>();
		return vo;
	}

	private VisitorVo GetDefaultVisitorVo(int level = 1) {
		var vo = new VisitorVo() {
			Home = -1,
			Type = UnitType.Visitor,
			ForceType = ForceType.Friend,
			BaseProVo = Model<RiskerModel, RiskerModelEvent>.Instance.GetDefaultProVo(true, level),
			ProVo = Model<RiskerModel, RiskerModelEvent>.Instance.GetDefaultProVo(false),
			Equips = new ItemVo[7],
			Packages = new(),
		};
		return vo;
	}

	/// <summary>
	/// Takes an actor from the pool, initialises it with vo and adds it to the map, where
	/// SaveCacheData and RemoveVisitorGroup later find it by vo.Id.
	/// </summary>
	public VisitorActor CreateVisitor(VisitorVo vo) {
		var actor = Singleton<PoolManager>.Instance.Impl<VisitorActor>();
		actor.Init(vo);
		Singleton<MapManager>.Instance.AddUnit(actor, true);
		return actor;
	}

	/// <summary>
	/// The bus id comes from SystemModel keyed by MapModel's name and is reused as the skin id; the
	/// map unit is later looked up and removed by this id. Stats come from the enemy growth values
	/// at the given level, then MoveSpeed is overridden by the Visitor_BusMoveSpeed setting.
	/// </summary>
	private VisitorBusVo GetBusVo(int level, string skin, string name) {
		var vo = new VisitorBusVo();
		vo.Name = name;
		vo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);

		vo.SkinVo = new SkinVo();
		vo.SkinVo.PrefabName = skin;
		vo.SkinVo.Id = vo.Id;
		vo.SkinVo.Name = name;

		vo.Type = UnitType.VisitorBus;
		vo.ForceType = ForceType.Friend;
		vo.IdeaType = IdeaStateType.VisitorBus;
		vo.Level = level;
		vo.GrowProVo = Model<BattleModel, BaseModelEvent>.Instance.GetEnemyGrowBattleProVo();
		vo.ProVo = Model<BattleModel, BaseModelEvent>.Instance.GetEnemyBaseBattleProVo(vo.GrowProVo, level, 1f);
		vo.ProVo.MoveSpeed = m_VisitorBusMoveSpeed;
		return vo;
	}

	/// <summary>
	/// Removes the bus and each visitor unit from the map, first making a visitor leave the
	/// building it entered (EntryBuildId &gt; 0). It logs the visitor count as visits, drops the
	/// group, then dispatches VisitComplete and RemoveVisitorGroup with the removed group. Unknown
	/// ids and a cleared model do nothing.
	/// </summary>
	public void RemoveVisitorGroup(long id, bool isDestroy = true) {
		if (m_ModelVo != null && m_ModelVo.VisitorGroupStore.ContainsKey(id)) {
			VisitorGroupVo item = m_ModelVo.VisitorGroupStore[id];
			Singleton<MapManager>.Instance.RemoveUnit(item.Bus.Id, isDestroy);

			if (item.Visitors != null && item.Visitors.Count > 0) {
				var len = item.Visitors.Count;

				for (int i = 0; i < len; i++) {
					var visitorVo = item.Visitors[i];

					if (visitorVo.EntryBuildId > 0) {
						var buildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(visitorVo.EntryBuildId);

						if (buildProxy != null) {
							buildProxy.Exit(visitorVo.Id);
						}
					}

					Singleton<MapManager>.Instance.RemoveUnit(visitorVo.Id, isDestroy);
				}

				Model<UserModel, UserModelEventType>.Instance.AddVisitLog(item.Visitors.Count);
			}

			m_ModelVo.VisitorGroupStore.Remove(id);

			DispatchEvent(VisitorModelEventType.VisitComplete, item);
			DispatchEvent(VisitorModelEventType.RemoveVisitorGroup, item);
		}
	}

	/// <summary>
	/// The result is clamped to 0 through the highest tier. With a cap of 100, 95 + 10 gives 100
	/// and 5 - 10 gives 0.
	/// </summary>
	public void AddFriendship(int id, int value) {
		if (m_ModelVo.TownStore.ContainsKey(id)) {
			var vo = m_ModelVo.TownStore[id];
			var max = GetFriendshipTotal(int.MaxValue);
			vo.Friendship = Mathf.Clamp(vo.Friendship + value, 0, max);
			DispatchEvent(VisitorModelEventType.FriendShipUpdate, id);
		}
	}

	/// <summary>
	/// True once curCount reaches the Visitor_ShoppingCount limit.
	/// </summary>
	public bool IsShoppingEnough(int curCount) {
		return curCount >= m_VisitorShoppingLimit;
	}

	public int VisitorShoppingLimit {
		get {
			return m_VisitorShoppingLimit;
		}
	}

	public int AddFriendshipPerVisit {
		get {
			return m_AddFriendshipPerVisit;
		}
	}

	/// <summary>
	/// Uses the same tier lookup as GetFriendshipDesc, but an empty tier list yields 0.
	/// </summary>
	public float GetVisitorCoolTime(int friendship) {
		if (m_FriendshipDesc.Count > 0) {
			for (int i = 0; i < m_FriendshipDesc.Count; i++) {
				var vo = m_FriendshipDesc[i];

				if (friendship <= vo.CompareValue) {
					return vo.CoolTime;
				}
			}

			return m_FriendshipDesc[m_FriendshipDesc.Count - 1].CoolTime;
		}

		return 0f;
	}

	/// <summary>
	/// Total of the Visitors lists across all groups.
	/// </summary>
	public int GetVisitorAmount() {
		if (m_ModelVo.VisitorGroupStore.Count > 0) {
			var amount = 0;
			var tree = m_ModelVo.VisitorGroupStore.GetEnumerator();

			while (tree.MoveNext()) {
				amount += tree.Current.Value.Visitors.Count;
			}

			return amount;
		}

		return 0;
	}

	/// <summary>
	/// Before saving, copies the live map position of each bus and its visitors into the save.
	/// Groups whose bus unit is not on the map keep their stored positions, visitors included.
	/// </summary>
	public override void SaveCacheData() {
		if (m_ModelVo.VisitorGroupStore.Count > 0) {
			var tree = m_ModelVo.VisitorGroupStore.GetEnumerator();

			while (tree.MoveNext()) {
				var visitorBusActor = Singleton<MapManager>.Instance.GetUnit<VisitorBusActor>(tree.Current.Value.Bus.Id);

				if (visitorBusActor != null) {
					tree.Current.Value.Bus.Position = visitorBusActor.Position;

					if (tree.Current.Value.Visitors.Count > 0) {
						for (int i = 0; i < tree.Current.Value.Visitors.Count; i++) {
							var visitorActor = Singleton<MapManager>.Instance.GetUnit<VisitorActor>(tree.Current.Value.Visitors[i].Id);

							if (visitorActor != null) {
								tree.Current.Value.Visitors[i].Position = visitorActor.Position;
							}
						}
					}
				}
			}
		}

		Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
	}

	/// <summary>
	/// Drops the loaded save so the next InitModelCacheData reloads it; the friendship tiers stay
	/// parsed.
	/// </summary>
	public override void ClearCacheData() {
		m_ModelVo = null;
		base.ClearCacheData();
	}
}

/// <summary>
/// One friendship tier: its upper CompareValue bound, its localised text and the visitor cool time
/// for that tier.
/// </summary>
public class FriendshipDescVo {
	public int CompareValue;
	public string Desc;
	public float CoolTime;
}
