/*
 * Pooled data for a single map behaviour: target building, position or actor, material and
 * production ids, and flags. Recover returns the fields to their defaults for reuse, with
 * IsPathOffset back to true; Id and ToIsoPosition are not reset.
 */
using UnityEngine;

public class BehaviourVo : IPoolInstance
{
    public string Id;
    public int MaterialItemId;
    public int MaterialItemAmount;
    public long MaterialItemFromBuildId;
    public long ToBuildId;
    public Vector2Int ToIsoPosition;
    public long ToActorId;
    public int ProduceId;
    public int BuyItem;
    public bool IsWork;
    public bool IsPathOffset = true;

    public bool IsInit;

    public bool IsAid;

    public IdeaStateType IdeaStateType;

    public void Impl()
    {

    }

    public void Recover()
    {
        this.MaterialItemId = 0;
        this.MaterialItemAmount = 0;
        this.MaterialItemFromBuildId = 0;
        this.ToBuildId = 0;
        this.ProduceId = 0;
        this.ToActorId = 0;
        this.BuyItem = 0;
        this.IsWork = false;
        this.IsPathOffset = true;
        this.IsInit = false;
        this.IsAid = false;
        this.IdeaStateType = global::IdeaStateType.Null;
    }
}
