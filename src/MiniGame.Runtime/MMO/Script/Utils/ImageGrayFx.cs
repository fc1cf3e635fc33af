/*
 * Grays a UI Image while this component is enabled. Awake loads the shared gray material and finds
 * the Image on the same object. OnEnable assigns the material, and OnDisable sets it to null so
 * the Image falls back to its default material. ExecuteInEditMode makes this run in the editor
 * too.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image灰化
/// </summary>
[ExecuteInEditMode]
public class ImageGrayFx : MonoBehaviour
{
    private Material m_GrayMaterial;
    private Image m_Render;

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
    }

    public void OnEnable()
    {
        if ((m_Render != null) && (m_GrayMaterial != null))
        {
            m_Render.material = m_GrayMaterial;
        }
    }

    public void OnDisable()
    {
        if ((m_Render != null) )
        {
            m_Render.material = null;
        }
    }
}
