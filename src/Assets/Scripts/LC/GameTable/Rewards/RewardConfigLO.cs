/*
 * Reads reward definitions from a binary stream into a static dictionary keyed by id. Each row
 * holds a flat list of rewards and two lists of maps, one keyed by Int32 and one keyed by Single.
 * Every reward is read inline through RewardLo.ParseData on the same reader. Parse reads the row
 * count and calls ParseData per row, and Get returns null until Parse runs or for a missing id.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Task;
using jsonDataLo;
using Rewards;
using Player;
using Map;

namespace Rewards {
	public class RewardConfigLO {
		public static readonly string urlKey = @"Rewards_RewardConfigLO";
		public int id{ get; private set; }
		public List<RewardLo> BaseRewards{ get; private set; }
		public List<Dictionary<int, RewardLo>> OnceRandomRewards{ get; private set; }
		public List<Dictionary<float, RewardLo>> TimesRandomRewards{ get; private set; }
		public static RewardConfigLO ParseData(BinaryReader br)
		{
			RewardConfigLO data = new RewardConfigLO();
			data.id = br.ReadInt32();
			List<RewardLo> listData2 = null;
			int listData2Lenth = br.ReadInt32();
			if(listData2Lenth > 0){
			    listData2 = new List<RewardLo>();
			    for (int i = 0; i < listData2Lenth; i++)
			    {
			        listData2.Add(RewardLo.ParseData(br));
			    }
			}
			data.BaseRewards = listData2;
			// The layout is nested: an outer count, then for each map its own count followed by
			// that many key and reward pairs. With an outer count of 2 and inner counts of 3 and
			// 1, four pairs are read. The outer list is null for a count of zero or less, while
			// each inner map is at least empty.
			List<Dictionary<int, RewardLo>> listMapData3 = null;
			int listMapData3Lenth = br.ReadInt32();
			if(listMapData3Lenth > 0){
			    listMapData3 = new List<Dictionary<int, RewardLo>>();
			    for (int i = 0; i < listMapData3Lenth; i++)
			    {
			        Dictionary<int, RewardLo> mapData3 = new Dictionary<int, RewardLo>();
			        int mapData3Lenth = br.ReadInt32();
			        for (int j = 0; j < mapData3Lenth; j++)
			        {
			            mapData3.Add(br.ReadInt32(), RewardLo.ParseData(br));
			        }
			        listMapData3.Add(mapData3);
			    }
			}
			data.OnceRandomRewards = listMapData3;
			List<Dictionary<float, RewardLo>> listMapData4 = null;
			int listMapData4Lenth = br.ReadInt32();
			if(listMapData4Lenth > 0){
			    listMapData4 = new List<Dictionary<float, RewardLo>>();
			    for (int i = 0; i < listMapData4Lenth; i++)
			    {
			        Dictionary<float, RewardLo> mapData4 = new Dictionary<float, RewardLo>();
			        int mapData4Lenth = br.ReadInt32();
			        for (int j = 0; j < mapData4Lenth; j++)
			        {
			            // Keys are four-byte Single values, and two equal keys in one map make Add
			            // throw.
			            mapData4.Add(br.ReadSingle(), RewardLo.ParseData(br));
			        }
			        listMapData4.Add(mapData4);
			    }
			}
			data.TimesRandomRewards = listMapData4;
		    return data;
		}
		public static Dictionary<int, RewardConfigLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, RewardConfigLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        RewardConfigLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static RewardConfigLO Get(int id)
		{
		    RewardConfigLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, RewardConfigLO> Get()
		{
		    return Dictionary;
		}
	}
}
