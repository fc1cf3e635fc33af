/// <summary>
/// 建筑工作解析器
/// </summary>
public interface IJobParser : IPoolInstance
{
    /// <summary>
    /// Binds the parser to one building; the implementations subscribe to its events here and
    /// unsubscribe in Recover.
    /// </summary>
    void Init(BuildProxy proxy);
    JobType GetJobType();
    void UpdateJobState();
    void TakeJob(long actorId);
    void AbandonJob(long actorId);
    bool HasAnyValidJob(long actorId);
    void ExecuteJobTask(long actorId);
    void SetJobTask(int id);
    void ClearJobTask();
}
