/*
 * Reads the pay item table from a binary stream into a static dictionary keyed by id. Parse reads
 * a row count and hands each row to ParseData, which reads fields in a fixed order. ParseData
 * delegates each reward to RewardLo.ParseData on the same reader, so a reward's bytes sit inline
 * between the buff list and Name. Get(id) returns null for an unknown id or before any Parse.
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
	public class PayItemConfgLO {
		public static readonly string urlKey = @"Player_PayItemConfgLO";
		private string m_Name;
		private string m_Desc;
		public int id{ get; private set; }
		public string ItemKey{ get; private set; }
		public AppPlatformType PlatformType{ get; private set; }
		public string PlatformItemKey{ get; private set; }
		public PaySubType PaySubType{ get; private set; }
		public string Texture{ get; private set; }
		public PayStorePageType PageType{ get; private set; }
		public List<int> Buffs{ get; private set; }
		public List<RewardLo> Rewards{ get; private set; }
		/// <summary>
		/// Name and Desc return LaMgr.GetLa of the stored raw string and are never nulled when
		/// empty.
		/// </summary>
		public string Name{ get{ return LaMgr.GetLa(m_Name); } private set{ m_Name = value; } }
		public string Desc{ get{ return LaMgr.GetLa(m_Desc); } private set{ m_Desc = value; } }
		public static PayItemConfgLO ParseData(BinaryReader br)
		{
			PayItemConfgLO data = new PayItemConfgLO();
			data.id = br.ReadInt32();
			data.ItemKey = br.ReadString();
			// ItemKey, PlatformItemKey and Texture turn empty strings into null.
			if(string.IsNullOrEmpty(data.ItemKey)) data.ItemKey = null; 
			AppPlatformType tTypeData3 = (AppPlatformType)Enum.Parse(typeof(AppPlatformType), br.ReadString());
			data.PlatformType = tTypeData3;
			data.PlatformItemKey = br.ReadString();
			if(string.IsNullOrEmpty(data.PlatformItemKey)) data.PlatformItemKey = null; 
			PaySubType tTypeData5 = (PaySubType)Enum.Parse(typeof(PaySubType), br.ReadString());
			data.PaySubType = tTypeData5;
			data.Texture = br.ReadString();
			if(string.IsNullOrEmpty(data.Texture)) data.Texture = null; 
			PayStorePageType tTypeData7 = (PayStorePageType)Enum.Parse(typeof(PayStorePageType), br.ReadString());
			data.PageType = tTypeData7;
			// Buffs and Rewards stay null, not empty, when their count is zero or less. A count of
			// 2 for Buffs reads two Int32s.
			List<int> listData9 = null;
			int listData9Lenth = br.ReadInt32();
			if(listData9Lenth > 0){
			    listData9 = new List<int>();
			    for (int i = 0; i < listData9Lenth; i++)
			    {
			        listData9.Add(br.ReadInt32());
			    }
			}
			data.Buffs = listData9;
			List<RewardLo> listData10 = null;
			int listData10Lenth = br.ReadInt32();
			if(listData10Lenth > 0){
			    listData10 = new List<RewardLo>();
			    for (int i = 0; i < listData10Lenth; i++)
			    {
			        // RewardLo.ParseData advances the reader by a variable number of bytes, so
			        // each reward must be read completely before the next.
			        listData10.Add(RewardLo.ParseData(br));
			    }
			}
			data.Rewards = listData10;
			data.Name = br.ReadString();
			data.Desc = br.ReadString();
		    return data;
		}
		public static Dictionary<int, PayItemConfgLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, PayItemConfgLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        PayItemConfgLO data = ParseData(br);
		        // A duplicate id, within one stream or across Parse calls, makes Add throw.
		        Dictionary.Add(data.id, data);
		    }
		}
		public static PayItemConfgLO Get(int id)
		{
		    PayItemConfgLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, PayItemConfgLO> Get()
		{
		    return Dictionary;
		}
	}
}
