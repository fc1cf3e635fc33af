/*
 * Holds the player's gold, gems and research points, saved under ModelName, and dispatches an
 * update event on every change. A fresh save starts from the game mode's base gold and research.
 * The aid limit and aid amount are reloaded on each init, even when a save exists.
 */
using Common;

public class WalletModel: Model<WalletModel, WalletModelEvent> {
	public override string ModelName => "WalletdModel";

	private WalletVo m_ModelVo;
	
	private int m_AidLimit;
    private int m_AidGold;

	public override void InitModelCacheData() {
		m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<WalletVo>(ModelName);

		if (m_ModelVo == null) {
			m_ModelVo = new WalletVo();
			m_ModelVo.Gold = Model<UserModel, UserModelEventType>.Instance.GameModeLo.BaseGold;
			m_ModelVo.Research = Model<UserModel, UserModelEventType>.Instance.GameModeLo.BaseResearch;
		}

		InitAidInfo();
	}

	private void InitAidInfo() {
		var setting = GameSettingLO.Get("User_AidCount");
		m_AidLimit = int.Parse(setting.Content);
		m_AidGold = Model<UserModel, UserModelEventType>.Instance.GameModeLo.AidGold;
	}

	public override void SaveCacheData() {
		Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
	}

	/// <summary>
	/// 金币
	/// </summary>
	public int Gold {
		get {
			return m_ModelVo.Gold;
		}
		set {
			// Gold aid: writing 0 or less while fewer than User_AidCount aids have been given
			// stores the game mode's AidGold instead, shows an alert and counts the aid. For
			// example, with a limit of 2 and AidCount 0, writing -30 stores AidGold and AidCount
			// becomes 1; after two aids the value is stored as written, negatives included.
			if (value <= 0 && m_ModelVo.AidCount < m_AidLimit) {
				m_ModelVo.Gold = m_AidGold;
				var tip = LaMgr.GetLa("Aid_Alert_Reward");
				tip = StringUtils.ReplaceStr(tip, "%value%", StringUtils.GetSimpleValue(m_AidGold));

				AlertPanel.Alert(AlertPanelType.Alert, tip);

				m_ModelVo.AidCount++;

			}
			else {
				m_ModelVo.Gold = value;
			}

			
			DispatchEvent(WalletModelEvent.GoldUpdate);
		}
	}

	/// <summary>
	/// 钻石
	/// </summary>
	public int Gem {
		get {
			return m_ModelVo.Gem;
		}
		set {
			m_ModelVo.Gem = value;
			DispatchEvent(WalletModelEvent.GemUpdate);
		}
	}

	/// <summary>
	/// 研究点
	/// </summary>
	public int Research {
		get {
			return m_ModelVo.Research;
		}
		set {
			m_ModelVo.Research = value;
			DispatchEvent(WalletModelEvent.ResearchUpdate);
		}
	}

	public override void ClearCacheData() {
		m_ModelVo = null;
		base.ClearCacheData();
	}
}
