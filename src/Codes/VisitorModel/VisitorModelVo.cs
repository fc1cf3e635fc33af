/*
 * Saved visitor state: exploration progress per town and visitor groups keyed by hotel id, as
 * VisitorModel fills them.
 */
using System.Collections.Generic;

public class TownVo {
	public int Id;
	public bool IsUnlock;
	public int Friendship;
	public int Killed;
    /// <summary>
    /// Kept after an exploration ends, so a resumed run can derive Killed.
    /// </summary>
    public int MaxEnemy;
	public List<BattleEventVo> Events;
	public List<long> Fighters;
	public BattleConfigVo ConfigVo;
}

public class VisitorGroupVo {
	public long Id;
	public int FromTown;
	public bool IsRunning;
	public VisitorBusVo Bus;
	public float LastTime;
	public List<VisitorVo> Visitors = new();
	public List<long> CompleteVisitors = new();
}

public class VisitorModelVo {
	public Dictionary<int, TownVo> TownStore = new();
	public Dictionary<long, VisitorGroupVo> VisitorGroupStore = new();
}
