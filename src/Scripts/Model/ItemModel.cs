/*
 * Keeps in-memory indexes of items held by buildings and answers queries that match actors to
 * items and buildings. AddItemCache and RemoveItemCache update three stores together: a flat list,
 * per-type lists kept in ascending level order, and per-item-id lists of the buildings holding
 * that item. The selection methods filter by level range and price, then pick by distance, by
 * level or at random. A separate table of distinct equipment levels per type is built once from
 * item configs and serves next-level lookups. SaveCacheData is empty, so none of this is
 * persisted.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Items;

public class ItemModel : Model<ItemModel, BaseModelEvent>
{
    private List<ItemVoData> m_ItemStore = new List<ItemVoData>();
    /// <summary>
    /// Item id to the buildings registered as holding it; filled by AddToIdAssignBuildStore.
    /// </summary>
    private Dictionary<int, List<BuildProxy>> m_IdAssignBuildStore = new Dictionary<int, List<BuildProxy>>();
    /// <summary>
    /// AddToTypeStore re-sorts on every new entry, so each list is in ascending level order and its
    /// last entry has the highest level.
    /// </summary>
    private Dictionary<ItemType, List<ItemVoData>> m_TypeStore = new Dictionary<ItemType, List<ItemVoData>>();
    private List<ItemVoData> m_TempItemList = new List<ItemVoData>();
    /// <summary>
    /// Scratch list shared by both GetItemFromBuild overloads; each call replaces its contents.
    /// </summary>
    private List<BuildProxy> m_TempBuildList = new List<BuildProxy>();
    /// <summary>
    /// Distinct config levels per equipment type, in ascending order.
    /// </summary>
    private Dictionary<ItemType, List<int>> m_EquipLevelStore = new Dictionary<ItemType, List<int>>();

    public override string ModelName { get { return "ItemModel"; } }

    public override void InitModelCacheData()
    {
        InitEquipLevelStore();
    }

    private void InitEquipLevelStore()
    {
        // The table is built only once; ClearCacheData leaves it intact, so later inits skip this
        // block.
        if (m_EquipLevelStore.Count <= 0)
        {
            m_EquipLevelStore.Add(ItemType.Weapon, new List<int>());
            m_EquipLevelStore.Add(ItemType.Hat, new List<int>());
            m_EquipLevelStore.Add(ItemType.Coat, new List<int>());
            m_EquipLevelStore.Add(ItemType.Glove, new List<int>());
            m_EquipLevelStore.Add(ItemType.Shoe, new List<int>());
            m_EquipLevelStore.Add(ItemType.Necklace, new List<int>());
            m_EquipLevelStore.Add(ItemType.Ring, new List<int>());

            // Collects each equipment level once per type, then sorts each list ascending.
            // Example: weapon configs with levels 3, 1, 3, 2 give [1, 2, 3]. Non-equipment types
            // fall through the switch.
            foreach (var pair in Items.ItemConfigLO.Dictionary)
            {
                ItemType type = pair.Value.Type;
                switch (type)
                {
                    case ItemType.Weapon:
                    case ItemType.Hat:
                    case ItemType.Coat:
                    case ItemType.Glove:
                    case ItemType.Shoe:
                    case ItemType.Necklace:
                    case ItemType.Ring:
                        List<int> levelList = m_EquipLevelStore[pair.Value.Type];
                        if (!levelList.Contains(pair.Value.Level))
                        {
                            levelList.Add(pair.Value.Level);
                        }
                        break;
                }
            }

            var it = m_EquipLevelStore.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.Sort();
            }
        }
    }

    private int SortEquipLevel(int a, int b)
    {
        if (a > b)
        {
            return -1;
        }
        else if (a < b)
        {
            return 1;
        }

        return 0;
    }

    public int GetNextEquipLevel(ItemType type, int level)
    {
        // Returns the first stored level strictly above the given one, or the highest level when
        // none is above. With [1, 2, 3], level 0 gives 1, level 2 gives 3 and level 3 gives 3.
        // Types outside the table give 0.
        if (m_EquipLevelStore.ContainsKey(type))
        {
            List<int> levels = m_EquipLevelStore[type];
            for (int i = 0; i < levels.Count; i++)
            {
                if (level < levels[i])
                {
                    return levels[i];
                }
            }

            return levels[levels.Count - 1];
        }

        return 0;
    }

    public int GetValidEquipMaxLevel(ItemType type)
    {
        // Relies on the ascending order of m_TypeStore. Gives 0 when the type is unknown or its
        // list is empty.
        if (m_TypeStore.ContainsKey(type))
        {
            List<ItemVoData> list = m_TypeStore[type];
            if (list.Count > 0)
            {
                return list[list.Count - 1].Lo.Level;
            }
        }

        return 0;
    }

    public ItemVoData GetValidItemFromType(ResidentActor actor, ItemType type, int minLevel, int maxLevel, int gold)
    {
        ItemVoData result = null;
        if (m_TypeStore.ContainsKey(type))
        {
            List<ItemVoData> list = m_TypeStore[type];
            if (list.Count > 0)
            {
                BuildProxy proxy = null;
                // Among items in the level range that the gold covers, this picks the one whose
                // source building lies in the actor's work rect and is nearest by work distance.
                // Only a strictly shorter distance replaces the choice, so ties keep the earlier,
                // lower-level item. Later items from the current best building are skipped, so
                // that building's lowest-level match is kept.
                for (int i = 0, iMax = list.Count; i < iMax; i++)
                {
                    ItemVoData itemVo = list[i];
                    if (itemVo.Lo.Level >= minLevel && itemVo.Lo.Level <= maxLevel && itemVo.Lo.Price <= gold)
                    {
                        BuildProxy ptAlter = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(itemVo.Vo.FromBuild);
                        if (ptAlter != null && actor.IsValidWorkRect(ptAlter))
                        {
                            if (proxy == null)
                            {
                                proxy = ptAlter;
                                // PathDistance is written onto the building proxies as a side
                                // effect of the search.
                                proxy.PathDistance = actor.GetWorkDistance(proxy);
                                result = itemVo;
                            }
                            else
                            {
                                if (proxy.Id != ptAlter.Id)
                                {
                                    ptAlter.PathDistance = actor.GetWorkDistance(ptAlter);
                                    if (ptAlter.PathDistance < proxy.PathDistance)
                                    {
                                        proxy = ptAlter;
                                        result = itemVo;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    public List<ItemVoData> GetItemListFromType(ItemType type, int minLevel, int maxLevel, int gold)
    {
        if (m_TypeStore.ContainsKey(type))
        {
            List<ItemVoData> list = m_TypeStore[type];
            if (list.Count > 0)
            {
                // Returns null rather than an empty list when nothing matches; matches keep the
                // ascending level order of the type store.
                List<ItemVoData> list2 = null;
                for (int i = 0, iMax = list.Count; i < iMax; i++)
                {
                    ItemVoData itemVo = list[i];
                    if (itemVo.Lo.Type == type && itemVo.Lo.Level >= minLevel && itemVo.Lo.Level <= maxLevel && itemVo.Lo.Price <= gold)
                    {
                        if (list2 == null) list2 = new List<ItemVoData>();
                        list2.Add(itemVo);
                    }
                }

                return list2;
            }
        }

        return null;
    }

    public ItemVoData GetBetterItemFromBuild(ItemType type, BuildProxy build, int minLevel, int maxLevel, RiskerActor risker)
    {
        if (build.Store.Count > 0)
        {
            List<ItemVoData> list = null;
            var it = build.Store.GetEnumerator();
            while (it.MoveNext())
            {
                ItemVoData itemVo = it.Current.Value;
                // Scans the building's own store instead of the type index, and adds the risker's
                // gold and hated-equipment checks.
                if (itemVo.Lo.Type == type && itemVo.Lo.Level >= minLevel && itemVo.Lo.Level <= maxLevel && itemVo.Lo.Price <= risker.Gold && !risker.IsHateEquip(itemVo.Lo))
                {
                    if (list == null) list = new List<ItemVoData>();
                    list.Add(itemVo);
                }
            }

            if (list != null)
            {
                if (list.Count > 1)
                {
                    // OrderByDescending is stable, so among equal levels the first item met in the
                    // store wins.
                    list = list.OrderByDescending(e => e.Lo.Level).ToList();
                }
                return list[0];
            }
        }

        return null;
    }

    public BuildProxy GetItemFromBuild(int id, int amount)
    {
        if (m_IdAssignBuildStore.ContainsKey(id))
        {
            List<BuildProxy> list = m_IdAssignBuildStore[id];
            if (list.Count > 0)
            {
                m_TempBuildList.Clear();

                int iMax;
                {
                    iMax = list.Count;
                    for (int i = 0; i < iMax; i++)
                    {
                        BuildProxy proxy = list[i];
                        if (proxy.HasItem(id, amount))
                        {
                            m_TempBuildList.Add(proxy);
                        }
                    }
                }

                if (m_TempBuildList.Count <= 0) return null;

                // Picks one qualifying building through RandomUtils.GetRandom between 0 and Count
                // − 1. The returned proxy stays usable, but m_TempBuildList is overwritten by the
                // next call.
                int random = RandomUtils.GetRandom(0, m_TempBuildList.Count - 1);
                return m_TempBuildList[random];
            }
        }

        return null;
    }

    public BuildProxy GetItemFromBuild(int id, int amount, Vector2Int isoPosition)
    {
        if (m_IdAssignBuildStore.ContainsKey(id))
        {
            List<BuildProxy> list = m_IdAssignBuildStore[id];
            if (list.Count > 0)
            {
                m_TempBuildList.Clear();

                for (int i = 0, ii = list.Count; i < ii; i++)
                {
                    BuildProxy proxy = list[i];
                    if (proxy.HasItem(id, amount))
                    {
                        // Straight-line distance from the given iso position. PathDistance is
                        // refreshed on every candidate before Sort, and the first element under
                        // BuildProxy's own ordering is returned.
                        float distance = VectorUtils.Distance(isoPosition, proxy.IsoPosition);
                        proxy.PathDistance = distance;
                        m_TempBuildList.Add(proxy);
                    }
                }

                if (m_TempBuildList.Count > 0)
                {
                    m_TempBuildList.Sort();
                    return m_TempBuildList[0];
                }
            }
        }

        return null;
    }

    public void AddItemCache(ItemVoData item, BuildProxy proxy)
    {
        // RemoveItemCache must be given the same item and proxy to undo all three entries.
        AddToItemStore(item);
        AddToTypeStore(item);
        AddToIdAssignBuildStore(item, proxy);
    }

    public void RemoveItemCache(ItemVoData item, BuildProxy proxy)
    {
        RemoveFromItemStore(item);
        RemoveFromTypeStore(item);
        RemoveFromIdAssignBuildStore(item, proxy);
    }

    private void AddToItemStore(ItemVoData item)
    {
        if (!m_ItemStore.Contains(item))
        {
            m_ItemStore.Add(item);
        }
    }

    private void RemoveFromItemStore(ItemVoData item)
    {
        if (m_ItemStore.Contains(item))
        {
            m_ItemStore.Remove(item);
        }
    }

    private void AddToTypeStore(ItemVoData item)
    {
        List<ItemVoData> list = null;
        if (!m_TypeStore.ContainsKey(item.Lo.Type))
        {
            list = new List<ItemVoData>();
            m_TypeStore.Add(item.Lo.Type, list);
            list.Add(item);
        }
        else
        {
            list = m_TypeStore[item.Lo.Type];
            if (!list.Contains(item))
            {
                list.Add(item);
                // The list is replaced by a newly sorted copy, so a list reference taken from
                // m_TypeStore earlier does not see later additions. A type's first item needs no
                // sort.
                m_TypeStore[item.Lo.Type] = list.OrderBy(e => e.Lo.Level).ToList();
            }
        }
    }

    private void RemoveFromTypeStore(ItemVoData item)
    {
        if (m_TypeStore.ContainsKey(item.Lo.Type))
        {
            List<ItemVoData> list = m_TypeStore[item.Lo.Type];
            if (list.Contains(item))
            {
                // Removal keeps the remaining order, so no re-sort is needed; an emptied list
                // stays in the dictionary.
                list.Remove(item);
            }
        }
    }

    private void AddToIdAssignBuildStore(ItemVoData item, BuildProxy proxy)
    {
        if (!m_IdAssignBuildStore.ContainsKey(item.Id))
        {
            m_IdAssignBuildStore.Add(item.Id, new List<BuildProxy>());
        }

        List<BuildProxy> list = m_IdAssignBuildStore[item.Id];
        if (!list.Contains(proxy))
        {
            list.Add(proxy);
        }
    }

    private void RemoveFromIdAssignBuildStore(ItemVoData item, BuildProxy proxy)
    {
        if (m_IdAssignBuildStore.ContainsKey(item.Id))
        {
            List<BuildProxy> list = m_IdAssignBuildStore[item.Id];
            if (list.Contains(proxy))
            {
                list.Remove(proxy);
            }
        }
    }

    /// <summary>
    /// Builds a fresh item value that is not added to any store. The config for id must exist,
    /// since its Type is read directly. Only the seven equipment types get the configured
    /// durability; every other type gets 0.
    /// </summary>
    public ItemVoData GetNewItemVoDate(int id, int amount)
    {
        Items.ItemConfigLO lo = Items.ItemConfigLO.Get(id);
        ItemVo itemVo = new ItemVo();
        itemVo.Id = id;
        itemVo.Amount = amount;

        ItemType itemType = lo.Type;
        switch (itemType)
        {
            case ItemType.Weapon:
            case ItemType.Hat:
            case ItemType.Coat:
            case ItemType.Glove:
            case ItemType.Shoe:
            case ItemType.Necklace:
            case ItemType.Ring:
                itemVo.Durability = lo.Durability;
                break;
            default:
                itemVo.Durability = 0;
                break;
        }

        ItemVoData itemVoData = new ItemVoData();
        itemVoData.Vo = itemVo;

        return itemVoData;
    }

    /// <summary>
    /// Comparison for a descending sort by level: the higher level comes first, so 5 against 3
    /// returns -1.
    /// </summary>
    public int SortLevel(ItemVoData a, ItemVoData b)
    {
        if (a.Lo.Level > b.Lo.Level)
        {
            return -1;
        }
        else if (a.Lo.Level < b.Lo.Level)
        {
            return 1;
        }

        return 0;
    }

    public override void SaveCacheData()
    {
    }

    public override void ClearCacheData()
    {
        // m_EquipLevelStore is not cleared, because it comes from configs rather than from session
        // items.
        m_ItemStore.Clear();
        m_IdAssignBuildStore.Clear();
        m_TypeStore.Clear();
        m_TempItemList.Clear();
        m_TempBuildList.Clear();

        base.ClearCacheData();
    }
}
