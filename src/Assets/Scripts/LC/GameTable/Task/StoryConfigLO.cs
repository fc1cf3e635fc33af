/*
 * Reads story settings from a binary stream into a static dictionary keyed by id. Parse reads a
 * row count, and ParseData reads each row's fields in a fixed order. Get returns null before
 * loading or for an unknown id.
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
	public class StoryConfigLO {
		public static readonly string urlKey = @"Task_StoryConfigLO";
		public int id{ get; private set; }
		public int Talks{ get; private set; }
		public string Background{ get; private set; }
		public bool CanSkip{ get; private set; }
		public string Bgm{ get; private set; }
		public string SkipFunc{ get; private set; }
		public static StoryConfigLO ParseData(BinaryReader br)
		{
			StoryConfigLO data = new StoryConfigLO();
			data.id = br.ReadInt32();
			data.Talks = br.ReadInt32();
			data.Background = br.ReadString();
			// Background, Bgm and SkipFunc turn empty strings into null, and none of the strings
			// here go through LaMgr.GetLa.
			if(string.IsNullOrEmpty(data.Background)) data.Background = null; 
			// ReadBoolean consumes exactly one byte.
			data.CanSkip = br.ReadBoolean();
			data.Bgm = br.ReadString();
			if(string.IsNullOrEmpty(data.Bgm)) data.Bgm = null; 
			data.SkipFunc = br.ReadString();
			if(string.IsNullOrEmpty(data.SkipFunc)) data.SkipFunc = null; 
		    return data;
		}
		public static Dictionary<int, StoryConfigLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    if(Dictionary == null)
		    {
		        // The dictionary is created once, so ids repeated across Parse calls make Add
		        // throw.
		        Dictionary = new Dictionary<int, StoryConfigLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        StoryConfigLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static StoryConfigLO Get(int id)
		{
		    StoryConfigLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, StoryConfigLO> Get()
		{
		    return Dictionary;
		}
	}
}
