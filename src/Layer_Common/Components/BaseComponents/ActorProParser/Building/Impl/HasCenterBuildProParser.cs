//======================================================
// 用途:是否拥有朝代
//======================================================

public class HasCenterBuildProParser : IActorProParser
{
    /// <summary>
    /// Returns 1 if the build model has any Recruit build, else 0; the actor is never read.
    /// </summary>
    public int GetValue(IActor actor)
    {
        // 太阳神庙不会被 “拆除”
        return Model<BuildModel, BuildModelEventType>.Instance.HasBuild(BuildType.Recruit) ? 1 : 0;
    }
}
