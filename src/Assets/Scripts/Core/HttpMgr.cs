/*
 * Request setup that stays offline. Init stores the root and logs local mode; once a root is
 * stored, later calls return early.
 */
using UnityEngine;

/// <summary>
/// Http请求管理。没有可用的服务器：本地运行，不联网
/// </summary>
public class HttpMgr : Singleton<HttpMgr>
{
    private Transform m_Root;

    /// <param name="root">请求对象的父节点</param>
    /// <param name="cacheRoot">缓存节点</param>
    public void Init(Transform root, Transform cacheRoot)
    {
        if (m_Root != null) return;

        m_Root = root;
        Singleton<LogMgr>.Instance.Log("HttpMgr：本地模式，不连接服务器");
    }
}
