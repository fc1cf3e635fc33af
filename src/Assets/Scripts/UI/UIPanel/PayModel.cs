/*
 * Tracks whether the store has been set up. Init sets the flag and logs only the first time, and
 * on every call it reports success to a non-null callback.
 */
using System;

/// <summary>
/// 内购模块。外部计费服务在此拿不到：商店初始化成功，但没有任何购买会付款。
/// </summary>
public class PayModel : Model<PayModel, BaseModelEvent>
{
    private bool m_IsInit;

    public override string ModelName
    {
        get { return "PayModel"; }
    }

    public bool IsInit
    {
        get { return m_IsInit; }
    }

    public void Init(Action<bool> callback)
    {
        if (!m_IsInit)
        {
            m_IsInit = true;
            Singleton<LogMgr>.Instance.Log("PayModel:", "商店初始化完成");
        }
        if (callback != null)
        {
            callback(true);
        }
    }
}
