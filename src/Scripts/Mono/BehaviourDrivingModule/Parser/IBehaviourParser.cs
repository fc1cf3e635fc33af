/// <summary>
/// 行为解析器接口
/// </summary>
public interface IBehaviourParser : IEventListener<BehaviourEventType>, IPoolInstance
{
    string Desc { get; }
    /// <summary>
    /// Binds the parser to one actor and its behaviour record before IsValid or Execute.
    /// </summary>
    void Init(IActor actor, BehaviourVo vo);
    bool IsValid();
    void Execute();
    void Stop();
}
