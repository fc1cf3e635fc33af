/*
 * Collects reward parsers as a pooled list that can be built from config entries, direct values or
 * other lists, then granted, charged, checked or described. WriteIn and CostIn hand each parser
 * either the player id -1 or each actor id by the parser's target type. By default both return
 * this list to the pool afterwards, which also returns every parser and empties the list, so a
 * caller must not use it again after those calls unless recover is false.
 */
using System.Collections.Generic;
using jsonDataLo;
using UnityEngine;

public class RewardList: IPoolInstance
{
	/// <summary>
	/// Kept in insertion order; lookups by type return the first match, and duplicates of a type
	/// may coexist.
	/// </summary>
	private List<IRewardParser> m_Parsers = new List<IRewardParser>();
	
	
	public void AddRewards(List<RewardLo> list)
	{
		int len = list.Count;
		for (var i = 0; i < len; i++)
		{
			var lo = list[i];
			AddReward(lo);
		}
	}
	
	public void AddReward(RewardLo lo)
	{
		// The parser comes from RewardModel for the entry's type and is initialised from the entry
		// before it is stored.
		IRewardParser bp = Model<RewardModel, BaseModelEvent>.Instance.GetParser(lo.Type);
		bp.Init(lo);
		m_Parsers.Add(bp);
	}
	
	public void AddReward(RewardType type, int amount, int code = 0)
	{
		RewardLo lo = new RewardLo();
		lo.Type = type;
		lo.Amount = amount;
		lo.Code = code;
		AddReward(lo);
	}
	
	public void AddReward(IRewardParser parser)
	{
		m_Parsers.Add(parser);
	}

	public void AddReward(RewardList rewardList)
	{
		var list = rewardList.m_Parsers;
		var len = list.Count;
		for (var i = 0; i < len; i++)
		{
			var bp = list[i];
			// Overlay parsers of a type are merged by raw BaseAmount into the first parser here of
			// that type; the Code of the merged parser is not compared. Non-overlay rewards always
			// get their own entry. New entries are rebuilt from type, raw amount and code, so the
			// source list's parser objects are not shared.
			if (bp.IsOverlay)
			{
				IRewardParser sbp = GetSimpleParser(bp.Type);
				if (sbp != null)
				{
					sbp.BaseAmount += bp.BaseAmount;
				}
				else
				{
					AddReward(bp.Type, bp.BaseAmount, bp.Code);
				}
			}
			else
			{
				AddReward(bp.Type, bp.BaseAmount, bp.Code);
			}
		}
	}

	public void AddItemReward(Items.ItemConfigLO itemLo, int amount)
	{
		RewardLo lo = new RewardLo();
		lo.Type = RewardType.ActorItem;
		lo.Amount = amount;
		lo.Code = itemLo.id;
		AddReward(lo);
	}
	public void WriteIn(List<long> actors, float factor = 1, bool isCrit = false, bool recover = true)
	{
		var len = m_Parsers.Count;
		for (var i = 0; i < len; i++)
		{
			var rp = m_Parsers[i];
			var tt = rp.TargetType;
			// Player rewards are written once with id -1 and ignore the actor list; Risker rewards
			// are written once per actor, and none at all when actors is null. Other target types
			// are skipped.
			if (tt == RewardTargetType.Player)
			{
				rp.WriteIn(-1, factor, isCrit);
			}
			else if (tt == RewardTargetType.Risker)
			{
				if (actors != null)
				{
					for (var j = 0; j < actors.Count; j++)
					{
						rp.WriteIn(actors[j], factor, isCrit);
					}
				}
			}
		}

		// Runs after every parser has been written, so the list and its parsers are pooled
		// together once granting is finished.
		if (recover)
		{
			Singleton<PoolManager>.Instance.Recover(this);
		}
	}

	/// <summary>
	/// Wraps a single actor in a new list at factor 1, so Player rewards are still granted once and
	/// Risker rewards go to that actor.
	/// </summary>
	public void WriteIn(long id, bool isCrit = false, bool recover = true)
	{
		var actors = new List<long>();
		actors.Add(id);
		WriteIn(actors, 1, isCrit, recover);
	}
	
	public void WriteIn(bool isCrit = false, bool recover = true)
	{
		WriteIn(null, 1, isCrit, recover);
	}

	public void WriteInFactor(float factor, bool isCrit = false, bool recover = true)
	{
		WriteIn(null, factor, isCrit, recover);
	}
	
	public void WriteInFactor(long id, float factor, bool isCrit = false, bool recover= true)
	{
		var actors = new List<long>();
		actors.Add(id);
		WriteIn(actors, factor, isCrit, recover);
	}

	public void WriteInFactor(List<long> actors, float factor, bool isCrit = false, bool recover = true)
	{
		WriteIn(actors, factor, isCrit, recover);
	}
	
	/// <summary>
	/// Mirrors WriteIn with the same targeting rules, but calls CostIn and has no crit flag.
	/// </summary>
	public void CostIn(List<long> actors, float factor = 1, bool recover = true)
	{
		var len = m_Parsers.Count;
		for (var i = 0; i < len; i++)
		{
			var rp = m_Parsers[i];
			var tt = rp.TargetType;
			if (tt == RewardTargetType.Player)
			{
				rp.CostIn(-1, factor);
			}
			else if (tt == RewardTargetType.Risker)
			{
				if (actors != null)
				{
					for (var j = 0; j < actors.Count; j++)
					{
						rp.CostIn(actors[j], factor);
					}
				}
			}
		}
		if (recover)
		{
			Singleton<PoolManager>.Instance.Recover(this);
		}
	}

	public void PopRewards(float factor = 1, bool isSimpleValue = true)
	{
		if (m_Parsers != null && m_Parsers.Count > 0)
		{
			int len = m_Parsers.Count;
			for (int i = 0; i < len; i++)
			{
				var parser = m_Parsers[i];
				Singleton<PopMgr>.Instance.Show(parser.Desc(factor, isSimpleValue));
			}
		}
	}

	/// <summary>
	/// Returns null rather than an empty list when no parser has the type.
	/// </summary>
	public List<IRewardParser> GetParser(RewardType type)
	{
		List<IRewardParser> result = null;
		var len = m_Parsers.Count;
		for (var i = 0; i < len; i++)
		{
			var pb = m_Parsers[i];
			if (pb.Type == type)
			{
				if (result == null)
				{
					result = new List<IRewardParser>();
				}
				result.Add(pb);
			}
		}

		return result;
	}

	public IRewardParser GetSimpleParser(RewardType type)
	{
		var len = m_Parsers.Count;
		for (var i = 0; i < len; i++)
		{
			var bp = m_Parsers[i];
			if (bp.Type == type)
			{
				return bp;
			}
		}

		return null;
	}
	public List<string> GetDesc(float factor = 1)
	{
		List<string> arr = new List<string>();
		var len = m_Parsers.Count;
		for (var i = 0; i < len; i++) 
		{
			var bp = m_Parsers[i];
			arr.Add(bp.Desc(factor));
		}

		return arr;
	}

	public string GetDesc(float factor, string split)
	{
		string result = "";
		var len = m_Parsers.Count;
		for (var i = 0; i < len; i++)
		{
			if (i > 0)
			{
				result += split;
			}
			var bp = m_Parsers[i];
			result += bp.Desc(factor);
		}

		return result;
	}

	public string GetDesc(string split)
	{
		return GetDesc(1, split);
	}
	
	/// <summary>
	/// Every parser is checked against the player id -1 only; an empty list counts as affordable,
	/// and the first failing parser stops the check.
	/// </summary>
	public bool CheckEnoughCost(float factor = 1)
	{
		if (m_Parsers.Count > 0)
		{
			for (var i = 0; i < m_Parsers.Count; i++)
			{
				if (!m_Parsers[i].CheckEnoughCost(-1, factor))
				{
					return false;
				}
			}
		}
		return true;
	}

	public int GetAmount(RewardType type, float factor = 1)
	{
		if (m_Parsers.Count > 0)
		{
			for (var i = 0; i < m_Parsers.Count; i++)
			{
				var bp = m_Parsers[i];
				if (bp.Type == type)
				{
					// Uses the scaled Amount of the first matching parser only, then truncates
					// toward zero: Amount 13 with factor 1.5 gives 19.
					return (int)(bp.Amount * factor);
				}
			}
		}

		return 0;
	}

	public void Impl()
	{
		
	}
	/// <summary>
	/// Each parser goes back to the pool before the list is cleared, so after pooling the list
	/// holds no parsers.
	/// </summary>
	public void Recover()
	{
		if (m_Parsers.Count > 0)
		{
			var len = m_Parsers.Count;
			for (var i = 0; i < len; i++)
			{
				Singleton<PoolManager>.Instance.Recover(m_Parsers[i] as IPoolInstance);
			}
			m_Parsers.Clear();
		}
	}
}
