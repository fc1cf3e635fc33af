/*
 * Holds one unit of a chained counter. The Value setter wraps the number into the range 0 to size
 * minus one and carries any whole overflow or borrow into Upper, whose own setter cascades further
 * up the chain. Each accepted change dispatches TimePartType.Update, after the upper parts have
 * already updated and dispatched.
 */
using UnityEngine;

/// <summary>
/// 时间间隔值
/// </summary>
public class TimePartValue : EventListener<TimePartType>, IPoolInstance {

    private TimePartValue m_Upper;
    private int m_Value;
    private int m_UpValue;
    private int m_Size;

    public void Init(int value, int size)
    {
        m_Value = value;
        m_Size = size;
    }
    public TimePartValue Upper
    {
        get
        {
            return m_Upper;
        }
        set
        {
            m_Upper = value;
        }
    }
    public int Value
    {
        get
        {
            return m_Value;
        }
        set
        {
            if (m_Value == value)
            {
                return;
            }
            m_Value = value;
            // Example with size 60: setting 75 leaves 15 and adds 1 to Upper. Setting -5 gives
            // quotient 0 and remainder -5, so the fix-up below makes it 55 and subtracts 1 from
            // Upper. Init must set a positive size first.
            if (m_Value >= m_Size || m_Value < 0)
            {
                m_UpValue = m_Value / m_Size;
                m_Value = m_Value % m_Size;
                if (m_Value < 0)
                {
                    m_Value += m_Size;
                    m_UpValue -= 1;
                }
                if (m_Upper != null)
                {
                    m_Upper.Value += m_UpValue;
                    m_UpValue = 0;
                }
            }
            DispatchEvent(TimePartType.Update);
        }
    }
    public void Impl()
    {
    }
    public void Recover()
    {
        this.m_Upper = null;
        this.m_UpValue = 0;
        this.m_Size = 0;
        this.m_Value = 0;
        this.ClearEventListener();
    }
}
