/*
 * Grays the SpriteRenderer on the same object while this component is enabled. Awake loads the
 * gray material and a second material named Sprite-Default from the common folder, and finds the
 * renderer. OnEnable assigns the gray material; OnDisable assigns the loaded Sprite-Default, not
 * whatever material the renderer had before.
 */
using UnityEngine;

/// <summary>
/// 精灵灰化
/// </summary>
[ExecuteInEditMode]
public class SpriteGrayFx : MonoBehaviour
{
    private Material m_GrayMaterial;
    private Material m_OriginalMaterial;
    private SpriteRenderer m_Render;

    void Awake()
    {
        if ((m_GrayMaterial == null))
        {
            m_GrayMaterial = GameResMgr.Instance.GetMaterial("SpriteGrayMaterial", MaterialSubFolderName.Common);
        }
        if (m_OriginalMaterial == null)
        {
            m_OriginalMaterial = GameResMgr.Instance.GetMaterial("Sprite-Default", MaterialSubFolderName.Common);
        }

        if ((m_Render == null))
        {
            m_Render = transform.GetComponent<SpriteRenderer>();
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
            m_Render.material = m_OriginalMaterial;
        }
    }
}
