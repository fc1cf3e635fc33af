/*
 * Grays a button while this component is enabled. Awake caches a gray material, the Image on this
 * object and the first direct child Text of its Button. OnEnable swaps in the material and darkens
 * the text; OnDisable clears the material and restores the saved text color.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 按钮灰化
/// </summary>
[ExecuteInEditMode]
public class BtnGrayFx : MonoBehaviour
{
    private Material m_GrayMaterial;
    private Image m_Render;
    private Text m_BtnText;
    private Color m_OriginalTextColor;
    void Awake()
    {
        if ((m_GrayMaterial == null))
        {
            m_GrayMaterial = GameResMgr.Instance.GetMaterial("ImageGrayMaterial", MaterialSubFolderName.Common);
        }

        if ((m_Render == null))
        {
            m_Render = transform.GetComponent<Image>();
        }

        if ((m_BtnText == null))
        {
            var btn = transform.GetComponent<Button>();
            if (btn != null)
            {
                int chilCount = btn.transform.childCount;
                // Only direct children are searched, and the first Text found wins.
                for (int i = 0; i < chilCount; i++)
                {
                    var txt = btn.transform.GetChild(i).GetComponent<Text>();
                    if (txt != null)
                    {
                        m_BtnText = txt;
                        m_OriginalTextColor = txt.color;
                        break;
                    }
                }
            }
        }
    }

    private static readonly Color GrayColor = new Color(0.2f,0.2f,0.2f,1f);
    public void OnEnable()
    {
        if ((m_Render != null) && (m_GrayMaterial != null))
        {
            m_Render.material = m_GrayMaterial;
        }

        if ((m_BtnText != null))
        {
            // The color is saved again on each enable, so changes made while the button is not
            // grayed are the ones restored.
            m_OriginalTextColor = m_BtnText.color;
            m_BtnText.color = GrayColor;
        }
    }

    public void OnDisable()
    {
        if ((m_Render != null))
        {
            // A null material makes the Image use its default material, not any custom material it
            // had before.
            m_Render.material = null;
        }
        if ((m_BtnText != null))
        {
            m_BtnText.color = m_OriginalTextColor;
        }
    }
}
