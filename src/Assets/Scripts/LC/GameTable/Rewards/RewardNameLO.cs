/*
 * Reads reward names from a binary stream into a static dictionary keyed by a string id, unlike
 * the int-keyed tables, and looks them up by that string.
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
	public class RewardNameLO {
		public static readonly string urlKey = @"Rewards_RewardNameLO";
		public string id{ get; private set; }
		private string m_Name;
		public string Name{ get{ return LaMgr.GetLa(m_Name); } private set{ m_Name = value; } }
		public static RewardNameLO ParseData(BinaryReader br)
		{
			RewardNameLO data = new RewardNameLO();
			data.id = br.ReadString();
			// An empty id becomes null, and Dictionary.Add and TryGetValue throw on a null key, so
			// every row and every lookup needs a non-empty id.
			if(string.IsNullOrEmpty(data.id)) data.id = null; 
			// Name holds the raw string, and its getter returns LaMgr.GetLa of it.
			data.Name = br.ReadString();
		    return data;
		}
		public static Dictionary<string, RewardNameLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<string, RewardNameLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        RewardNameLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static RewardNameLO Get(string id)
		{
		    RewardNameLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<string, RewardNameLO> Get()
		{
		    return Dictionary;
		}
	}
}
