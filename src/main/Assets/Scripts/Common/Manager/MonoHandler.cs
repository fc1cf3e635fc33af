/// <summary>
/// 由UpdateManager驱动的处理器
/// </summary>
public interface IMonoHandler
{
}

public interface IUpdate : IMonoHandler
{
    /// <summary>
    /// A class that implements both IUpdate and IForceUpdate with one public OnUpdate serves both
    /// interfaces from that single method, since the signatures match.
    /// </summary>
    void OnUpdate(float deltaTime);
}

/// <summary>
/// 暂停时也更新
/// </summary>
public interface IForceUpdate : IMonoHandler
{
    void OnUpdate(float deltaTime);
}

public interface ILateUpdate : IMonoHandler
{
    void OnLateUpdate(float deltaTime);
}

public interface IForceLateUpdate : IMonoHandler
{
    void OnLateUpdate(float deltaTime);
}

public interface IFixedUpdate : IMonoHandler
{
    void OnFixedUpdate(float deltaTime);
}

public interface IForceFixedUpdate : IMonoHandler
{
    void OnFixedUpdate(float deltaTime);
}

public interface IDrawGizmos : IMonoHandler
{
    void OnDrawGizmos();
}

/// <summary>
/// 对象池实例
/// </summary>
public interface IPoolInstance
{
    /// <summary>
    /// The implementers shown leave Impl empty and clear their state in Recover before the object
    /// goes back to the pool.
    /// </summary>
    void Impl();
    void Recover();
}
