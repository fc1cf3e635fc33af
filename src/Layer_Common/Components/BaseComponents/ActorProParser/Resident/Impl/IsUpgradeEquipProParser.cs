//======================================================
// 用途:是否‘升级’Actor的各种装备
//======================================================


/// <summary>
/// 是否‘升级’装备
/// </summary>
public class IsUpgradeEquipProParser : IActorProParser
{
	private ItemType m_Type;

	public IsUpgradeEquipProParser(ItemType type)
	{
		m_Type = type;
	}

	public int GetValue(IActor actor)
	{
		ItemVoData vo = actor.GetUsingEquip(m_Type);
		// With nothing equipped the original level stays 0, so any available level above 0 can
		// count as an upgrade.
		int originalLevel = 0;
		if (vo != null)
		{
			originalLevel = vo.Lo.Level;
		}
		// Without the item level limit the actor's level is replaced by 999, so only the max-level
		// comparison matters.
		int currentLevel = Model<UserModel, UserModelEventType>.Instance.GameModeLo.ItemLevelLimit ? actor.Level : 999;
		// 当角色等于或大于装备等级,后续可自动装备
		int maxLevel = 0;
		if (!Model<UserModel, UserModelEventType>.Instance.GameModeLo.ItemLevelLimit)
		{
			maxLevel = Model<ItemModel, BaseModelEvent>.Instance.GetValidEquipMaxLevel(m_Type);
		}
		else
		{
			maxLevel = Model<ItemModel, BaseModelEvent>.Instance.GetNextEquipLevel(m_Type, originalLevel);
		}
		// Example: equipped level 2, next level 5, actor level 6 gives 1; actor level 4 gives 0.
		return originalLevel < maxLevel && currentLevel >= maxLevel ? 1 : 0;
	}
}
