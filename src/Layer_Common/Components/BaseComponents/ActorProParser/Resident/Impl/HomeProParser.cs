//======================================================
// 用途:有House 或 Tent(如果无house), 0 (本商人没有固定屋宇)
//======================================================


public class HomeProParser : IActorProParser
{
	public int GetValue(IActor actor)
	{
		var resident = actor as ResidentActor;
		// Any positive Home id gives 1; an id of zero or below gives 0.
		return resident.Home > 0 ? 1 : 0;
	}
}
