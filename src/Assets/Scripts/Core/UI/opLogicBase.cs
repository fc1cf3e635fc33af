/*
 * A direct child of any searched level is checked first. Otherwise child subtrees are searched in
 * order, and the first one holding the name answers, even when a shallower match sits in a later
 * subtree. The target itself is never compared. A miss logs an error with the target's name and
 * returns null, and GetComponent then returns null too.
 */
using UnityEngine;

/// <summary>
/// 界面节点查找：按名字先找直接子节点，再找所有后代节点
/// </summary>
public class opLogicBase
{
    private GameObject m_TargetGameObj;

    public opLogicBase(GameObject target)
    {
        m_TargetGameObj = target;
    }

    public GameObject TargetGameObj
    {
        get { return m_TargetGameObj; }
    }

    public GameObject GetGameObject(string name)
    {
        Transform node = Find(m_TargetGameObj.transform, name);
        if (node == null)
        {
            Singleton<LogMgr>.Instance.LogError("找不到界面节点:" + m_TargetGameObj.name + "/" + name);
            return null;
        }
        return node.gameObject;
    }

    public T GetComponent<T>(string name) where T : Component
    {
        GameObject go = GetGameObject(name);
        return go != null ? go.GetComponent<T>() : null;
    }

    private static Transform Find(Transform parent, string name)
    {
        Transform child = parent.Find(name);
        if (child != null)
        {
            return child;
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            child = Find(parent.GetChild(i), name);
            if (child != null)
            {
                return child;
            }
        }
        return null;
    }
}
