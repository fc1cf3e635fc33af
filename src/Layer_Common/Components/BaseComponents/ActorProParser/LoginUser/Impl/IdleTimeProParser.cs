//======================================================
// 用途:Actor 空闲时间, 执行 GoAction 或 LeaveAction 后被重置为 0
// 只有 三种游客需要考虑 IdleTime 属性
//======================================================


public class IdleTimeProParser : IActorProParser
{
	public int GetValue(IActor actor)
	{
		// The int cast truncates; a fractional idle time such as 2.9 reads as 2.
		return (int)actor.IdleTime;
	}
}
