/*
 * Reads the player buff table from a binary stream into a static dictionary keyed by id. Each row
 * carries two maps from PlayerBuffType to a value: ProFix holds Int32 values and ProFixRate holds
 * Single values. Parse reads the row count and calls ParseData per row, and Get looks rows up
 * afterwards and returns null for unknown ids.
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
	public class PlayerBuffConfigLO {
		public static readonly string urlKey = @"Player_PlayerBuffConfigLO";
		private string m_Name;
		public int id{ get; private set; }
		/// <summary>
		/// Returns LaMgr.GetLa of the stored raw name, and an empty name is kept as is.
		/// </summary>
		public string Name{ get{ return LaMgr.GetLa(m_Name); } private set{ m_Name = value; } }
		public float Time{ get; private set; }
		public float TimeLimit{ get; private set; }
		public bool IsOverly{ get; private set; }
		public string Texture{ get; private set; }
		public Dictionary<PlayerBuffType, int> ProFix{ get; private set; }
		public Dictionary<PlayerBuffType, float> ProFixRate{ get; private set; }
		public static PlayerBuffConfigLO ParseData(BinaryReader br)
		{
			PlayerBuffConfigLO data = new PlayerBuffConfigLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			data.Time = br.ReadSingle();
			data.TimeLimit = br.ReadSingle();
			data.IsOverly = br.ReadBoolean();
			data.Texture = br.ReadString();
			if(string.IsNullOrEmpty(data.Texture)) data.Texture = null; 
			// Each entry is a key written as an enum member name followed by its Int32, and the
			// map is empty, never null, for a count of zero. A repeated key makes Add throw, and
			// an unknown name makes Enum.Parse throw.
			Dictionary<PlayerBuffType, int> mapData7 = new Dictionary<PlayerBuffType, int>();
			int mapData7Lenth = br.ReadInt32();
			for (int i = 0; i < mapData7Lenth; i++)
			{
			    PlayerBuffType tTypeData7Key = (PlayerBuffType)Enum.Parse(typeof(PlayerBuffType), br.ReadString());
			    mapData7.Add(tTypeData7Key, br.ReadInt32());
			}
			data.ProFix = mapData7;
			Dictionary<PlayerBuffType, float> mapData8 = new Dictionary<PlayerBuffType, float>();
			int mapData8Lenth = br.ReadInt32();
			for (int i = 0; i < mapData8Lenth; i++)
			{
			    PlayerBuffType tTypeData8Key = (PlayerBuffType)Enum.Parse(typeof(PlayerBuffType), br.ReadString());
			    // Same layout as ProFix, but the value is a four-byte Single.
			    mapData8.Add(tTypeData8Key, br.ReadSingle());
			}
			data.ProFixRate = mapData8;
		    return data;
		}
		public static Dictionary<int, PlayerBuffConfigLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, PlayerBuffConfigLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        PlayerBuffConfigLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static PlayerBuffConfigLO Get(int id)
		{
		    PlayerBuffConfigLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, PlayerBuffConfigLO> Get()
		{
		    return Dictionary;
		}
	}
}
