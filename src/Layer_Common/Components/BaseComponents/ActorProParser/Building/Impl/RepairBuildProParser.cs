//======================================================
// 用途:能否修复建筑
//======================================================


public class RepairBuildProParser : IActorProParser
{
	/// <summary>
	/// Returns 1 for every actor, so this check never blocks.
	/// </summary>
	public int GetValue(IActor actor)
	{
		return 1;
	}
}
