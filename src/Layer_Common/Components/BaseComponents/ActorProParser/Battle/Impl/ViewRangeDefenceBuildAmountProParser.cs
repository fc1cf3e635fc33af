/*
 * Reports the actor's view-range enemy count for UnitType.All.
 */
using UnityEngine;

public class ViewRangeDefenceBuildAmountProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        return actor.ViewRangeHandler.GetEnemyCount(UnitType.All);
    }
}
