/*
 * Contract for a pooled push-reward handler that listens for model updates and is set up from a vo
 * through Init.
 */
using Player;

/// <summary>
/// 激励推送解析器
/// </summary>
public interface IPushRewardParser : IEventListener<PushRewardModelEventType>, IPoolInstance
{
    int Id { get; }
    PushRewardConfigLO Lo { get; }
    bool IsValid { get; }
    void Init(PushRewardVo vo);
    void ClickHandler();
    void WriteRewards(float factor = 1);
    void Skip();
}
