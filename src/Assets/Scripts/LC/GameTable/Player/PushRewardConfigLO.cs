/*
 * Reads the push reward table from a binary stream into a static dictionary keyed by id. Parse
 * reads a row count and calls ParseData per row, which reads each field in the stream's fixed
 * order. Get(id) and Get() then serve the loaded rows, returning null before loading or for a
 * missing id.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Task;
using jsonDataLo;
using Rewards;
using Player;
using Map;

namespace Player {
	public class PushRewardConfigLO {
		public static readonly string urlKey = @"Player_PushRewardConfigLO";
		public int id{ get; private set; }
		public PushRewardType TriggerType{ get; private set; }
		public string Parser{ get; private set; }
		public string UnlockCondition{ get; private set; }
		public float StartTime{ get; private set; }
		public string Args{ get; private set; }
		public float CoolTime{ get; private set; }
		public List<int> RandomStore{ get; private set; }
		public AdStageType AdStageType{ get; private set; }
		public string SID{ get; private set; }
		public string Texture{ get; private set; }
		/// <summary>
		/// Desc here is a plain string, not passed through LaMgr.GetLa as in the other tables.
		/// </summary>
		public string Desc{ get; private set; }
		public static PushRewardConfigLO ParseData(BinaryReader br)
		{
			PushRewardConfigLO data = new PushRewardConfigLO();
			data.id = br.ReadInt32();
			// TriggerType and AdStageType are stored as member names, and Enum.Parse throws on any
			// other text.
			PushRewardType tTypeData2 = (PushRewardType)Enum.Parse(typeof(PushRewardType), br.ReadString());
			data.TriggerType = tTypeData2;
			data.Parser = br.ReadString();
			// Every string field in this row turns empty into null, so callers check for null
			// only.
			if(string.IsNullOrEmpty(data.Parser)) data.Parser = null; 
			data.UnlockCondition = br.ReadString();
			if(string.IsNullOrEmpty(data.UnlockCondition)) data.UnlockCondition = null; 
			data.StartTime = br.ReadSingle();
			data.Args = br.ReadString();
			if(string.IsNullOrEmpty(data.Args)) data.Args = null; 
			data.CoolTime = br.ReadSingle();
			// RandomStore stays null when its count is zero or less. With a count of 4 it reads
			// four Int32s, 16 bytes.
			List<int> listData6 = null;
			int listData6Lenth = br.ReadInt32();
			if(listData6Lenth > 0){
			    listData6 = new List<int>();
			    for (int i = 0; i < listData6Lenth; i++)
			    {
			        listData6.Add(br.ReadInt32());
			    }
			}
			data.RandomStore = listData6;
			AdStageType tTypeData7 = (AdStageType)Enum.Parse(typeof(AdStageType), br.ReadString());
			data.AdStageType = tTypeData7;
			data.SID = br.ReadString();
			if(string.IsNullOrEmpty(data.SID)) data.SID = null; 
			data.Texture = br.ReadString();
			if(string.IsNullOrEmpty(data.Texture)) data.Texture = null; 
			data.Desc = br.ReadString();
			if(string.IsNullOrEmpty(data.Desc)) data.Desc = null; 
		    return data;
		}
		public static Dictionary<int, PushRewardConfigLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    // The dictionary is created on the first Parse and reused after, so ids must be unique
		    // across all calls.
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, PushRewardConfigLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        PushRewardConfigLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static PushRewardConfigLO Get(int id)
		{
		    PushRewardConfigLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, PushRewardConfigLO> Get()
		{
		    return Dictionary;
		}
	}
}
