/// <summary>
/// Assigns a production job to a risker. IsValid first tries the risker's assigned works of Produce
/// type, then the job model's valid Produce job, each through IsWorkValid. IsWorkValid needs an
/// open job for this actor and a produce config for the building's task. When that config needs a
/// material with a positive id and amount, it also needs a store holding that material near the
/// building. The first success fills the behaviour data with the target building, produce id and
/// material details, or zeros; later calls leave it unchanged. Execute rechecks the stored
/// building, takes its job, then completes.
/// </summary>
public class InitWorkInfoBehaviourParser : BaseActorBehaviourParser {
    public override bool IsValid() {
        var risker = GetActor<RiskerActor>();
        if (risker.AssignWorks.Count > 0) {
            for (int i = 0, length = risker.AssignWorks.Count; i < length; i++) {
                var build = risker.AssignWorks[i];
                if (build.JobType != JobType.Produce) {
                    continue;
                }
                
                if (IsWorkValid(build)) {
                    return true;
                }
            }
        }

        var jobBuild = Model<JobModel, BaseModelEvent>.Instance.GetValidJobFrom(JobType.Produce, risker);
        return jobBuild != null && IsWorkValid(jobBuild);
    }

    public override void Execute() {
        base.Execute();

        var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.ToBuildId);
        if (build != null && IsWorkValid(build)) {
            build.TakeJob(m_Actor.Id);
            Complete();
        } else {
            BreakOff();
        }
    }

    public bool IsWorkValid(BuildProxy proxy) {
        if (!proxy.HasAnyValidJob(m_Actor.Id)) {
            return false;
        }

        var produceLo = Actor.ProduceConfigLO.Get(proxy.Vo.JobTask);
        if (produceLo == null) {
            return false;
        }

        var needItem = produceLo.NeedItem;
        var needItemAmount = produceLo.NeedItemAmount;
        if (needItem > 0 && needItemAmount > 0) {
            // 如果生产物需要物资, 搜索仓库是否有物资可用
            var stock = Model<ItemModel, BaseModelEvent>.Instance.GetItemFromBuild(needItem, needItemAmount, proxy.IsoPosition);
            if (stock != null) {
                if (!m_Vo.IsInit) {
                    m_Vo.MaterialItemId = needItem;
                    m_Vo.MaterialItemAmount = needItemAmount;
                    m_Vo.MaterialItemFromBuildId = stock.Id;
                    m_Vo.ToBuildId = proxy.Id;
                    m_Vo.ProduceId = produceLo.id;
                    m_Vo.IsWork = true;
                    m_Vo.IsInit = true;
                }
                return true;
            }
        } else {
            if (!m_Vo.IsInit) {
                m_Vo.MaterialItemId = 0;
                m_Vo.MaterialItemAmount = 0;
                m_Vo.MaterialItemFromBuildId = 0;
                m_Vo.ToBuildId = proxy.Id;
                m_Vo.ProduceId = produceLo.id;
                m_Vo.IsWork = true;
                m_Vo.IsInit = true;
            }
            return true;
        }

        return false;
    }

    public override void Stop() {
        base.Stop();
    }

}
