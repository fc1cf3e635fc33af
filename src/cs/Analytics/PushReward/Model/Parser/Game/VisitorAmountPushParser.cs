/*
 * A BuffPushRewardParser that triggers while VisitorModel's visitor count is below a limit read
 * from m_Lo.Args at Start. Each AddVisitorGroup event re-runs the check through TriggerHandler.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Spine;
using AnimationState = Spine.AnimationState;

/// <summary>
/// Version:1.0.0
/// Descript:激励广告-限制游客对游酒馆数量
/// </summary>
public class VisitorAmountPushParser : BuffPushRewardParser
{
    int m_VisitorAmountLimit;
    
    #region override
    
    protected override void AddCareEventListeners()
    {
        Model<VisitorModel, VisitorModelEventType>.Instance.AddEventListener(VisitorModelEventType.AddVisitorGroup, CareEventUpdateHandler);
    }
    
    protected override void RemoveCareEventListeners()
    {
        Model<VisitorModel, VisitorModelEventType>.Instance.RemoveEventListener(VisitorModelEventType.AddVisitorGroup, CareEventUpdateHandler);
    }

    /// <summary>
    /// The comparison is strict: with a limit of 5, four visitors trigger and five do not. args is
    /// ignored.
    /// </summary>
    protected override bool IsTrigger(object args = null)
    {
        return Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorAmount() < m_VisitorAmountLimit;
    }

    protected override void Start()
    {
        // int.Parse uses the current culture and throws FormatException on a non-integer Args such
        // as 2.5.
        m_VisitorAmountLimit = int.Parse(m_Lo.Args);
        
        base.Start();
    }
    #endregion
    
    #region const private
    
    private void CareEventUpdateHandler(IEventListener<VisitorModelEventType> target, object args)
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
        m_VisitorAmountLimit = 0;
        
        base.Recover();
    }
    #endregion
}
