/// <summary>
/// 可缓存数据的模型
/// </summary>
public interface IModel
{
    void InitModelCacheData();
    void SaveCacheData();
    void ClearCacheData();
}

/// <summary>
/// 没有自己事件的模型所用的事件类型
/// </summary>
public enum BaseModelEvent
{
    Update,
}

/// <summary>
/// 模型基类：单例，创建时注册到ModelManager
/// </summary>
public abstract class Model<T, E> : EventListener<E>, IModel where T : Model<T, E>, new()
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            // The first read creates the model and registers it with the ModelManager singleton,
            // so a model is registered only once someone first uses it.
            if (m_Instance == null)
            {
                m_Instance = new T();
                Singleton<ModelManager>.Instance.AddModel(m_Instance);
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Defaults to the concrete class name; for example, a model class named PlayerModel gives
    /// "PlayerModel".
    /// </summary>
    public virtual string ModelName
    {
        get { return typeof(T).Name; }
    }

    /// <summary>
    /// All three cache hooks do nothing unless a model overrides them.
    /// </summary>
    public virtual void InitModelCacheData()
    {
    }

    public virtual void SaveCacheData()
    {
    }

    public virtual void ClearCacheData()
    {
    }
}

/// <summary>
/// 数据对象基类
/// </summary>
public class BaseVo
{
    /// <summary>
    /// 深拷贝
    /// </summary>
    public T Clone<T>() where T : BaseVo
    {
        // Copies by round-tripping through Json.NET, so the result is a new object graph. Only
        // members that Json.NET serializes are carried over, and T must be a type it can
        // construct.
        return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(this));
    }
}
