/*
 * Grays a RawImage on the same object while this component is enabled. OnEnable assigns the shared
 * gray material and OnDisable clears the material to null. Awake loads the material and finds the
 * RawImage, and ExecuteInEditMode makes this run in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RawImage灰化
/// </summary>
[ExecuteInEditMode]
public class RawImageGrayFx : MonoBehaviour
{
    private Material m_GrayMaterial;
    private RawImage m_Render;

    void Awake()
    {
        if ((m_GrayMaterial == null))
        {
            m_GrayMaterial = GameResMgr.Instance.GetMaterial("ImageGrayMaterial", MaterialSubFolderName.Common);
        }
        if ((m_Render == null))
        {
            m_Render = transform.GetComponent<RawImage>();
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
