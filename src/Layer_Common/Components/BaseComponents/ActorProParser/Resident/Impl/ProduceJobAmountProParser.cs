//======================================================
// 用途:是否有可做的工作
//======================================================

public class ProduceJobAmountProParser : IActorProParser
{
	public int GetValue(IActor actor)
	{
		ResidentActor resident = actor as ResidentActor;
		// Assigned buildings are checked first: one with configured produces and a valid job for
		// this resident is enough to return 1.
		if (resident != null && resident.AssignWorks != null && resident.AssignWorks.Count > 0)
		{
			for (int i = 0; i < resident.AssignWorks.Count; i++)
			{
				BuildProxy build = resident.AssignWorks[i];
				if (build != null && build.Lo != null 
					&& build.Lo.Produces != null && build.Lo.Produces.Count > 0 &&
					build.HasAnyValidJob(resident.Id))
				{
					return 1;
				}
			}
		}

		// Otherwise any Produce job in the job model also gives 1; this check runs for
		// non-resident actors as well.
		if (Model<JobModel, BaseModelEvent>.Instance.HasAnyJob(JobType.Produce))
        {
            return 1;
		}

		return 0;
	}
}
