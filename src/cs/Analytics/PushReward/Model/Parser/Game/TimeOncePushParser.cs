/*
 * A BuffPushRewardParser that watches no events and triggers whenever the user has not bought the
 * SkipAd pay item.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Spine;
using AnimationState = Spine.AnimationState;

/// <summary>
/// Version:1.0.0
/// Descript:激励广告-仅探索时跳过一次
/// </summary>
public class TimeOncePushParser : BuffPushRewardParser
{
    #region override
    
    protected override void AddCareEventListeners()
    {
        
    }

    protected override void RemoveCareEventListeners()
    {
        
    }

    /// <summary>
    /// Only the purchase state decides; args is ignored.
    /// </summary>
    protected override bool IsTrigger(object args = null)
    {
        if (Model<UserModel, UserModelEventType>.Instance.HasPayInfo(PayItemType.SkipAd))
        {
            return false;    
        }
        return true;
    }
    #endregion
}
