/*
 * A cave battle stage that keeps the entry building's occupancy in step: a unit enters the
 * building before it joins the stage and leaves it before it returns to the map.
 */
using UnityEngine;

public class CaveBattleParser : BaseBattleParser
{
    public override void ActorEntry(long id, float distance = -2)
    {
        BuildModel.Instance.GetBuild(m_Config.EntryIsoPosition).Entry(id);
        base.ActorEntry(id, distance);
    }


    public override void ActorExit(long id, bool isDead)
    {
        var isoPos = m_Config.EntryIsoPosition;
        var build = BuildModel.Instance.GetBuild(isoPos);
        if (build != null)
            build.Exit(id);
        base.ActorExit(id, isDead);
    }
}
