/*
 * Reads one reward record inline from a stream shared with the table that owns it.
 */
using System;
using System.IO;
using UnityEngine;
using Task;
using jsonDataLo;
using Rewards;
using Player;
using Map;

namespace jsonDataLo {
	public class RewardLo {
		public static readonly string urlKey = @"jsonDataLo_RewardVo";
		public RewardType Type;
		public int Amount;
		public int Code;
		public static RewardLo ParseData(BinaryReader br)
		{
			RewardLo data = new RewardLo();
			string stringData1 = br.ReadString();
			RewardType tTypeData1 = (RewardType)Enum.Parse(typeof(RewardType), stringData1);
			data.Type = tTypeData1;
			// A flag byte says whether Amount follows, and without it Amount is 1. Code has its
			// own flag and stays 0 when absent.
			if(br.ReadBoolean())
			{
				data.Amount = br.ReadInt32();
			}
			else
			{
				data.Amount = 1;
			}
			if(br.ReadBoolean())
			{
				data.Code = br.ReadInt32();
			}
		    return data;
		}
	}
}
