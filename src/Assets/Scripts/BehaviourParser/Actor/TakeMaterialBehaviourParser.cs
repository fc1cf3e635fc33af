/*
 * Takes a stack of material from a source building into the actor's package, then waits one second
 * on the inherited timer. When MaterialItemId or MaterialItemAmount is not positive there is
 * nothing to take: IsValid passes and Execute completes at once. Otherwise the source building
 * must exist, be valid and hold the full amount for IsValid to pass.
 */
using UnityEngine;
/// <summary>
/// 搬东西的行为解析器
/// </summary>
public class TakeMaterialBehaviourParser : TimeProgressBehaviourParser
{
    public override bool IsValid()
    {
        if (m_Vo.MaterialItemId > 0 && m_Vo.MaterialItemAmount > 0)
        {
            BuildProxy materialBuild =
                Model<BuildModel,BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            if (materialBuild == null || !materialBuild.IsValid)
            {
                return false;
            }
            
            if (!materialBuild.HasItem(m_Vo.MaterialItemId, m_Vo.MaterialItemAmount))
            {
                return false;
            }
        }
        return true;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        
        base.Execute();
        
        if (m_Vo.MaterialItemId > 0 && m_Vo.MaterialItemAmount > 0)
        {
            m_Actor.WorkProgress = 0; // reset WorkProgress
            BuildProxy materialBuild =
                Model<BuildModel,BuildModelEventType>.Instance.GetBuild(m_Vo.MaterialItemFromBuildId);
            if (materialBuild == null || !materialBuild.IsValid)
            {
                BreakOff();
                return;
            }

            // Stock is checked again here because it may have changed after IsValid.
            if (materialBuild.HasItem(m_Vo.MaterialItemId, m_Vo.MaterialItemAmount))
            {
                TakeItem(materialBuild, m_Vo.MaterialItemId, m_Vo.MaterialItemAmount);
            }
            // A fixed one-second timer moves WorkProgress from 0 to 1 before Complete.
            StartTime(1);
            return;
        }
        
        Complete();
    }
    
    protected override void ProgressHandler(float progress)
    {
        m_Actor.WorkProgress = progress;
    }
    public override void Stop()
    {
        m_Actor.WorkProgress = 0;
        base.Stop();
    }

    public override void BreakOff()
    {
        m_Actor.WorkProgress = 0;
        base.BreakOff();
    }

    protected override void Complete()
    {
        m_Actor.WorkProgress = 0;
        base.Complete();
    }

    /// <summary>
    /// Removes amount units of id from the building's store and adds a new ItemVoData with the same
    /// id and amount to the actor's package. Nothing happens if the proxy is null or lacks the full
    /// amount.
    /// </summary>
    private void TakeItem(BuildProxy proxy, int id, int amount)
    {
        if (proxy != null)
        {
            if (proxy.HasItem(id, amount))
            {
                proxy.RemoveItemFromStore(id, amount);
                ItemVo vo = new ItemVo();
                vo.Id = id;
                vo.Amount = amount;
                ItemVoData ivd = new ItemVoData();
                ivd.Vo = vo;
                m_Actor.AddItemToPackage(ivd);
            }
        }
    }
}
