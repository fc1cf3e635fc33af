/*
 * Reads story talk lines from a binary stream into a static dictionary keyed by id, and each row
 * holds an Int32 Next alongside its text. Parse reads a row count and calls ParseData per row in
 * the fixed field order. Get returns null before loading or for an unknown id.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Task;
using jsonDataLo;
using Rewards;
using Player;
using Map;

namespace Task {
	public class StoryTalksLO {
		public static readonly string urlKey = @"Task_StoryTalksLO";
		private string m_Name;
		private string m_Content;
		public int id{ get; private set; }
		public string Name{ get{ return LaMgr.GetLa(m_Name); } private set{ m_Name = value; } }
		/// <summary>
		/// Name and Content return LaMgr.GetLa of the raw stored strings and are kept even when
		/// empty.
		/// </summary>
		public string Content{ get{ return LaMgr.GetLa(m_Content); } private set{ m_Content = value; } }
		public string Voice{ get; private set; }
		public int Next{ get; private set; }
		public string BeforTalkFunc{ get; private set; }
		public string AfterTalkFunc{ get; private set; }
		public static StoryTalksLO ParseData(BinaryReader br)
		{
			StoryTalksLO data = new StoryTalksLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			data.Content = br.ReadString();
			data.Voice = br.ReadString();
			// Voice, BeforTalkFunc and AfterTalkFunc become null when empty.
			if(string.IsNullOrEmpty(data.Voice)) data.Voice = null; 
			data.Next = br.ReadInt32();
			data.BeforTalkFunc = br.ReadString();
			if(string.IsNullOrEmpty(data.BeforTalkFunc)) data.BeforTalkFunc = null; 
			data.AfterTalkFunc = br.ReadString();
			if(string.IsNullOrEmpty(data.AfterTalkFunc)) data.AfterTalkFunc = null; 
		    return data;
		}
		public static Dictionary<int, StoryTalksLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, StoryTalksLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        StoryTalksLO data = ParseData(br);
		        // A duplicate id makes Add throw, including ids already loaded by an earlier
		        // Parse.
		        Dictionary.Add(data.id, data);
		    }
		}
		public static StoryTalksLO Get(int id)
		{
		    StoryTalksLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, StoryTalksLO> Get()
		{
		    return Dictionary;
		}
	}
}
