/*
 * Reads the building table from a binary stream into a static dictionary keyed by id and answers
 * lookups from it. Parse reads a row count and calls ParseData once per row. ParseData reads the
 * fields in one fixed order, so the writer must use exactly that order or every later read shifts.
 * Get returns null until Parse has run.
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

namespace Map {
	public class BuildConfigLO {
		public static readonly string urlKey = @"Map_BuildConfigLO";
		private string m_Name;
		private string m_Desc;
		public int id{ get; private set; }
		/// <summary>
		/// The getter returns LaMgr.GetLa of the stored raw string. Desc works the same way, and
		/// neither is turned into null when empty.
		/// </summary>
		public string Name{ get{ return LaMgr.GetLa(m_Name); } private set{ m_Name = value; } }
		public int Width{ get; private set; }
		public int Height{ get; private set; }
		public bool IsDismantle{ get; private set; }
		public float DismantleTime{ get; private set; }
		public bool IsMove{ get; private set; }
		public BuildPageType PageType{ get; private set; }
		public bool IsClick{ get; private set; }
		public bool IsConnectRoad{ get; private set; }
		public int Sort{ get; private set; }
		public int BuildCost{ get; private set; }
		public int ResearchCost{ get; private set; }
		public int Capacity{ get; private set; }
		public Dictionary<int, int> Limit{ get; private set; }
		public BuildType Type{ get; private set; }
		public List<int> Produces{ get; private set; }
		public List<int> Parents{ get; private set; }
		public string PrefabName{ get; private set; }
		public string Desc{ get{ return LaMgr.GetLa(m_Desc); } private set{ m_Desc = value; } }
		public static BuildConfigLO ParseData(BinaryReader br)
		{
			BuildConfigLO data = new BuildConfigLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			data.Width = br.ReadInt32();
			data.Height = br.ReadInt32();
			data.IsDismantle = br.ReadBoolean();
			data.DismantleTime = br.ReadSingle();
			data.IsMove = br.ReadBoolean();
			// Enum values arrive as member names. Enum.Parse throws on any other string, which
			// stops the whole table load.
			BuildPageType tTypeData11 = (BuildPageType)Enum.Parse(typeof(BuildPageType), br.ReadString());
			data.PageType = tTypeData11;
			data.IsClick = br.ReadBoolean();
			data.IsConnectRoad = br.ReadBoolean();
			data.Sort = br.ReadInt32();
			data.BuildCost = br.ReadInt32();
			data.ResearchCost = br.ReadInt32();
			data.Capacity = br.ReadInt32();
			// Limit is always a dictionary, empty for a count of zero, and a repeated key makes
			// Add throw. Arguments evaluate left to right, so each pair is read key first.
			Dictionary<int, int> mapData19 = new Dictionary<int, int>();
			int mapData19Lenth = br.ReadInt32();
			for (int i = 0; i < mapData19Lenth; i++)
			{
			    mapData19.Add(br.ReadInt32(), br.ReadInt32());
			}
			data.Limit = mapData19;
			BuildType tTypeData20 = (BuildType)Enum.Parse(typeof(BuildType), br.ReadString());
			data.Type = tTypeData20;
			// A count of zero or less leaves Produces null rather than empty, and Parents
			// likewise. A count of 3 reads three Int32s, 12 bytes.
			List<int> listData21 = null;
			int listData21Lenth = br.ReadInt32();
			if(listData21Lenth > 0){
			    listData21 = new List<int>();
			    for (int i = 0; i < listData21Lenth; i++)
			    {
			        listData21.Add(br.ReadInt32());
			    }
			}
			data.Produces = listData21;
			List<int> listData22 = null;
			int listData22Lenth = br.ReadInt32();
			if(listData22Lenth > 0){
			    listData22 = new List<int>();
			    for (int i = 0; i < listData22Lenth; i++)
			    {
			        listData22.Add(br.ReadInt32());
			    }
			}
			data.Parents = listData22;
			data.PrefabName = br.ReadString();
			if(string.IsNullOrEmpty(data.PrefabName)) data.PrefabName = null; 
			data.Desc = br.ReadString();
		    return data;
		}
		public static Dictionary<int, BuildConfigLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    // The dictionary is created once and kept, so a second Parse adds to the same rows and
		    // throws on any id already present.
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, BuildConfigLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        BuildConfigLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static BuildConfigLO Get(int id)
		{
		    BuildConfigLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		/// <summary>
		/// Returns the shared dictionary itself, or null before the first Parse.
		/// </summary>
		public static Dictionary<int, BuildConfigLO> Get()
		{
		    return Dictionary;
		}
	}
}
