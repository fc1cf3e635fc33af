//======================================================
// 用途:是否在家
//======================================================

public class AtHomeProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        var resident = actor as ResidentActor;
        // 1 only when the resident has a home and its entry build is that home; a resident without
        // a home gives 0.
        return resident.Home > 0 && resident.EntryBuildId == resident.Home ? 1 : 0;
    }
}
