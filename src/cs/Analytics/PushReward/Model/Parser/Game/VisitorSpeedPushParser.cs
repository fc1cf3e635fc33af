/*
 * Works like ResidentSpeedPushParser with the comparison reversed: it triggers when a producing
 * building's storage is filled above a fraction read from m_Lo.Args at Start. BuildModel
 * CapacityUpdate events pass their argument to TriggerHandler. A building id checks only that
 * building; no argument scans every building and stops at the first match.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Spine;
using AnimationState = Spine.AnimationState;

/// <summary>
/// Version:1.0.0
/// Descript:激励广告-限制游客工作速度
/// </summary>
public class VisitorSpeedPushParser : BuffPushRewardParser
{
    float m_BuildCapacityLimit;
    
    long m_BuildId;
    #region override
    
    protected override void AddCareEventListeners()
    {
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.CapacityUpdate, CareEventUpdateHandler);
    }
    
    protected override void RemoveCareEventListeners()
    {
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.CapacityUpdate, CareEventUpdateHandler);
    }

    /// <summary>
    /// With a limit of 0.8, a building at 90 of 100 gives 0.9 &gt; 0.8 and triggers, while exactly
    /// 80 does not. Zero-maximum or non-producing buildings never trigger. args must be a boxed
    /// long.
    /// </summary>
    protected override bool IsTrigger(object args = null)
    {
        if (args != null)
        {
            long id = (long) args;
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(id);
            if (build.JobType == JobType.Produce)
            {
                if (build.StoreCapacityMax > 0)
                {
                    return (float) build.StoreCapacity / build.StoreCapacityMax > m_BuildCapacityLimit;
                }
            }
            return false;
        }
        else
        {
            bool isTrigger = false;
            foreach (var item in Model<BuildModel, BuildModelEventType>.Instance.BuildStore)
            {
                if (item.Value.JobType == JobType.Produce)
                {
                    if (item.Value.StoreCapacityMax > 0)
                    {   
                        if ((float) item.Value.StoreCapacity / item.Value.StoreCapacityMax > m_BuildCapacityLimit)
                        {
                            isTrigger = true;
                            break;
                        }
                    }
                }
            }

            return isTrigger;
        }
    }

    protected override void Start()
    {
        // InvariantCulture keeps the decimal point fixed regardless of device locale. A malformed
        // Args throws FormatException.
        m_BuildCapacityLimit = float.Parse(m_Lo.Args, System.Globalization.CultureInfo.InvariantCulture);
        base.Start();
    }
    #endregion
    
    #region const private
    
    private void CareEventUpdateHandler(IEventListener<BuildModelEventType> target, object args)
    {
        TriggerHandler(args);
    }
    #endregion
    
    #region public

    public override void Impl()
    {
        
    }

    public override void Recover()
    {
        m_BuildCapacityLimit = 0;
        
        base.Recover();
    }
    #endregion
}
