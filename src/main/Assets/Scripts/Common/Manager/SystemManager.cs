/*
 * Holds process-wide helpers and settings: per-key sequential id counters, type lookup and
 * instance creation by reflection, and plain settable values for user id, screen size and resource
 * path. Both assemblies are resolved once in the constructor, and later lookups reuse them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class SystemManager:Singleton<SystemManager>
{
    private Assembly m_Assembly;
    private Assembly m_UnityAssembly;
    private Dictionary<string, long> m_IdStore;

    // 全局配置
    // 用户Id
    private string m_Uid;
    // 设备宽度
    private float m_Width;
    // 设备高度
    private float m_Height;
    // 资源父目录
    private string m_ResourcePath;
    // 默认程序集
    private const string UnityAssemblyName = "UnityEngine";

    public SystemManager()
    {
        m_Assembly = Assembly.GetExecutingAssembly();
        // Resolved at construction; if the UnityEngine assembly cannot be loaded, Assembly.Load
        // throws and the singleton is never built.
        m_UnityAssembly = Assembly.Load(UnityAssemblyName);
        m_IdStore = new Dictionary<string, long>();
    }

    /// <summary>
    /// 创建指定Id
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public long GetId(string type)
    {
        if (m_IdStore.ContainsKey(type) == false)
        {
            m_IdStore[type] = 0;
        }

        // Each key has its own counter that starts at 0 and is post-incremented. For example, the
        // first GetId("System") returns 0, the next returns 1, and a different key starts again at
        // 0.
        return m_IdStore[type]++;
    }

    /// <summary>
    /// 获取指定程序集里的类型
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Type GetType(string name)
    {
        Type type;
        // Any name containing "UnityEngine" is resolved only in that assembly. Other names go
        // through Type.GetType, which without an assembly-qualified name searches the calling
        // assembly and the core library. Both paths return null when nothing matches.
        if (name.Contains(UnityAssemblyName) == true )
        {
            type = m_UnityAssembly.GetType(name);
        }
        else
        {
            type = Type.GetType(name);
        }

        return type;
    }

    /// <summary>
    /// 获取程序集
    /// </summary>
    public Assembly Assembly
    {
        get
        {
            return m_Assembly;
        }
    }

    /// <summary>
    /// 获取类型实例对象
    /// </summary>
    public object GetInstance(string classPath)
    {
        // Looks only in the executing assembly and returns null when no type has that full name.
        return m_Assembly.CreateInstance(classPath);
    }

    /// <summary>
    /// 创建类型对象
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public object GetInstance(Type type)
    {
        // Activator.CreateInstance needs a public parameterless constructor and throws
        // MissingMethodException otherwise.
        return Activator.CreateInstance(type);
    }

    /// <summary>
    /// 获取类型对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="type"></param>
    /// <returns></returns>
    public T GetInstance<T>(Type type)
    {
        // The cast throws InvalidCastException if the created object is not a T.
        return (T)Activator.CreateInstance(type);
    }

    /// <summary>
    /// 全局配置 - 用户Id
    /// </summary>
    public string Uid
    {
        get
        {
            return m_Uid;
        }
        set
        {
            m_Uid = value;
        }
    }

    /// <summary>
    /// 全局配置 - 设备宽度
    /// </summary>
    public float Width
    {
        get
        {
            return m_Width;
        }
        set
        {
            m_Width = value;
        }
    }

    /// <summary>
    /// 全局配置 - 设备高度
    /// </summary>
    public float Height
    {
        get
        {
            return m_Height;
        }
        set
        {
            m_Height = value;
        }
    }

    /// <summary>
    /// 全局配置 - 资源目录
    /// </summary>
    public string ResourcePath
    {
        get
        {
            return m_ResourcePath;
        }
        set
        {
            m_ResourcePath = value;
        }
    }
}
