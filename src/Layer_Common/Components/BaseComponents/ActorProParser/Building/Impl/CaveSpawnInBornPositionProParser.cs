//======================================================
// 用途:人口中是否出生点位置
//======================================================

public class CaveSpawnInBornPositionProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        // Returns 1 only when the actor has an entry build that still exists and sits at exactly
        // the actor's iso position; otherwise 0.
        if (actor.EntryBuildId > 0)
        {
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.EntryBuildId);
            if (build != null)
            {
                if (build.IsoPosition.Equals(actor.IsoPosition))
                {
                    return 1;
                }
            }
        }
        return 0;
    }
}
