/*
 * In Awake, fills any head part the prefab leaves unset. It finds a direct child of that name and
 * takes its SpriteRenderer, or uses this object's own renderer when the child is missing.
 */
using UnityEngine;

/// <summary>
/// 族人头像预制体上的节点绑定
/// </summary>
public class RiskerHeadSkinBinder : MonoBehaviour
{
    public SpriteRenderer Head, HairBack, HairFront, Headwear, Brow, Eyes, Mouth;

    void Awake()
    {
        // 未在预制体里绑定的节点按名称查找
        Head = Head ? Head : Part("Head"); HairBack = HairBack ? HairBack : Part("HairBack"); HairFront = HairFront ? HairFront : Part("HairFront");
        Headwear = Headwear ? Headwear : Part("Headwear"); Brow = Brow ? Brow : Part("Brow"); Eyes = Eyes ? Eyes : Part("Eyes"); Mouth = Mouth ? Mouth : Part("Mouth");
    }

    private SpriteRenderer Part(string name)
    {
        var t = transform.Find(name);
        return (t != null ? t : transform).GetComponent<SpriteRenderer>();
    }
}
