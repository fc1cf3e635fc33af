/*
 * Each time the object is enabled, fills the Text on it with the localized string for m_Id. An
 * empty id or a missing Text leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 语言获取
/// </summary>
public class LaGetter : MonoBehaviour
{
    /// <summary>
    /// 语言Id
    /// </summary>
    public string m_Id;

    private Text m_Text;

    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(m_Id))
        {
            m_Text = transform.GetComponent<Text>();
            if ((m_Text != null))
            {
                m_Text.text = LaMgr.GetLa(m_Id);
            }
        }
    }
}
