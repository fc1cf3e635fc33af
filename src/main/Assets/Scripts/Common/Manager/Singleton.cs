/// <summary>
/// 单例基类
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            // Created lazily with the parameterless constructor on first read. T need not derive
            // from Singleton, so any class with a public parameterless constructor can be reached
            // this way.
            if (m_Instance == null)
            {
                m_Instance = new T();
            }
            return m_Instance;
        }
    }
}

/// <summary>
/// 可派发事件的单例，与Singleton<T>共用同一个实例
/// </summary>
public class SingletonEventListener<E, T> : EventListener<E> where T : class, new()
{
    public static T Instance
    {
        get { return Singleton<T>.Instance; }
    }
}
