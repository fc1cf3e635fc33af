/*
 * Reads the ad proxy table from a binary stream into a static dictionary keyed by id. Parse reads
 * a row count and calls ParseData per row, in the fixed field order the stream was written in.
 * Get(id) returns null when the table is not loaded or the id is absent.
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
	public class AdProxyConfigLO {
		public static readonly string urlKey = @"Player_AdProxyConfigLO";
		public int id{ get; private set; }
		public string ProxyId{ get; private set; }
		public AppPlatformType PlatformType{ get; private set; }
		public AdProxyType AdProxyType{ get; private set; }
		public string Stage{ get; private set; }
		public int Priority{ get; private set; }
		public static AdProxyConfigLO ParseData(BinaryReader br)
		{
			AdProxyConfigLO data = new AdProxyConfigLO();
			data.id = br.ReadInt32();
			data.ProxyId = br.ReadString();
			// Empty strings become null here and for Stage, so callers test for null, not for an
			// empty string.
			if(string.IsNullOrEmpty(data.ProxyId)) data.ProxyId = null; 
			// Both enums are read as member names, and Enum.Parse throws on an unknown name and
			// ends the load.
			AppPlatformType tTypeData3 = (AppPlatformType)Enum.Parse(typeof(AppPlatformType), br.ReadString());
			data.PlatformType = tTypeData3;
			AdProxyType tTypeData4 = (AdProxyType)Enum.Parse(typeof(AdProxyType), br.ReadString());
			data.AdProxyType = tTypeData4;
			data.Stage = br.ReadString();
			if(string.IsNullOrEmpty(data.Stage)) data.Stage = null; 
			data.Priority = br.ReadInt32();
		    return data;
		}
		public static Dictionary<int, AdProxyConfigLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    // The dictionary is created on the first call only, so ids repeated across calls make
		    // Add throw.
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, AdProxyConfigLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        AdProxyConfigLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static AdProxyConfigLO Get(int id)
		{
		    AdProxyConfigLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, AdProxyConfigLO> Get()
		{
		    return Dictionary;
		}
	}
}
