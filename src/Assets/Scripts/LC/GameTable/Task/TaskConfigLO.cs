/*
 * Reads the task table from a binary stream into a static dictionary keyed by id. Parse reads a
 * row count and calls ParseData per row, which reads fields in a fixed order. ParseData hands each
 * reward to RewardLo.ParseData on the same reader, so the rewards sit inline before Desc. Get(id)
 * returns null before loading or for an unknown id, and Get() returns the shared dictionary
 * itself.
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


namespace Task {
	public class TaskConfigLO {
		public static readonly string urlKey = @"Task_TaskConfigLO";
		private string m_Name;
		public int id{ get; private set; }
		/// <summary>
		/// The getter returns LaMgr.GetLa of the stored raw name, and Desc works the same way.
		/// </summary>
		public string Name{ get{ return LaMgr.GetLa(m_Name); } private set{ m_Name = value; } }
		public TaskType Type{ get; private set; }
		public int Parent{ get; private set; }
		public string DrawCondition{ get; private set; }
		public string ProgressCondition{ get; private set; }
		public string CompleteCondition{ get; private set; }
		public List<RewardLo> Rewards{ get; private set; }
		private string m_Desc;
		public string Desc{ get{ return LaMgr.GetLa(m_Desc); } private set{ m_Desc = value; } }
		public static TaskConfigLO ParseData(BinaryReader br)
		{
			TaskConfigLO data = new TaskConfigLO();
			data.id = br.ReadInt32();
			data.Name = br.ReadString();
			// TaskType arrives as a member name, and an unknown name makes Enum.Parse throw.
			TaskType tTypeData2 = (TaskType)Enum.Parse(typeof(TaskType), br.ReadString());
			data.Type = tTypeData2;
			data.Parent = br.ReadInt32();
			data.DrawCondition = br.ReadString();
			// The condition strings turn empty into null, so callers test for null.
			if(string.IsNullOrEmpty(data.DrawCondition)) data.DrawCondition = null; 
			data.ProgressCondition = br.ReadString();
			if(string.IsNullOrEmpty(data.ProgressCondition)) data.ProgressCondition = null; 
			data.CompleteCondition = br.ReadString();
			if(string.IsNullOrEmpty(data.CompleteCondition)) data.CompleteCondition = null; 
			List<RewardLo> listData5 = null;
			int listData5Lenth = br.ReadInt32();
			// Rewards stays null for a count of zero or less. With a count of 2, two RewardLo
			// records are read back to back.
			if(listData5Lenth > 0){
			    listData5 = new List<RewardLo>();
			    for (int i = 0; i < listData5Lenth; i++)
			    {
			        listData5.Add(RewardLo.ParseData(br));
			    }
			}
			data.Rewards = listData5;
			data.Desc = br.ReadString();
		    return data;
		}
		public static Dictionary<int, TaskConfigLO> Dictionary { get; private set; }
		public static void Parse(BinaryReader br)
		{
		    if(Dictionary == null)
		    {
		        Dictionary = new Dictionary<int, TaskConfigLO>();
		    }
		    int listLenth = br.ReadInt32();
		    for (int i = 0; i < listLenth; i++)
		    {
		        TaskConfigLO data = ParseData(br);
		        Dictionary.Add(data.id, data);
		    }
		}
		public static TaskConfigLO Get(int id)
		{
		    TaskConfigLO data = null;
		    if(Dictionary != null && Dictionary.TryGetValue(id, out data))
		    {
		        return data;
		    }
		    return null;
		}
		public static Dictionary<int, TaskConfigLO> Get()
		{
		    return Dictionary;
		}
	}
}
