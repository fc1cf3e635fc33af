/*
 * Fills this object with copies of a hidden template tile on an isometric grid around the origin.
 * Fill rebuilds only when the size changes, destroying every child except the template.
 */
using UnityEngine;

public class BuildAreaRender : MonoBehaviour
{

    private int m_Size = 0;
    public GameObject OriginalGo;

    public void Awake()
    {
        OriginalGo.gameObject.SetActive(false);
    }

    public void Fill(int size)
    {
        if (m_Size.Equals(size))
        {
            return;
        }
        else
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                GameObject go = transform.GetChild(i).gameObject;
                if (go != OriginalGo)
                {
                    DestroyImmediate(go);
                }
            }
            m_Size = size;
        }

        // With width size + 1, the loops run from -size to size. Size 2 gives a 5x5 block of 24
        // tiles, since the centre is skipped. Fill(0) does nothing on first use, because m_Size
        // starts at 0.
        RectInt range = new RectInt(-size, -size, size + 1, size + 1);
        for (int i = range.xMin; i < range.width; i++)
        {
            for (int j = range.yMin; j < range.height; j++)
            {
                if (!i.Equals(0) || !j.Equals(0))
                {
                    GameObject go = GameObject.Instantiate(OriginalGo);
                    go.SetActive(true);
                    go.transform.SetParent(this.transform);
                    go.transform.localPosition = IsometricUtils.GetWorldPosition(i, j);
                }
            }
        }
    }
    public int Size { get { return m_Size; } }
}
