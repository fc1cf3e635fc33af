/*
 * In Awake, fills each reference the prefab leaves unset by looking up a direct child of the same
 * name. A child that is absent falls back to this object's own transform, so a missing ShootPoint
 * child leaves ShootPoint pointing at this object. The two sort methods then apply one sorting
 * layer or one order to every renderer below this object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 居民皮肤预制体上的节点绑定
/// </summary>
public class ResidentSkinBinder : MonoBehaviour
{
    public GameObject ShootPoint;
    public GameObject Bullet;
    public GameObject AidContainer;
    public List<SpriteRenderer> SpriteSkinColorList = new List<SpriteRenderer>();
    public SpriteRenderer Coat, LArmCoat, RArmCoat, HairBack, HairFront, HeadWear, Brow, Eyes, Mouth, LWeapon, RWeapon;

    void Awake()
    {
        // 未在预制体里绑定的节点按名称查找
        ShootPoint = ShootPoint != null ? ShootPoint : Node("ShootPoint").gameObject;
        Bullet = Bullet != null ? Bullet : Node("Bullet").gameObject;
        AidContainer = AidContainer != null ? AidContainer : Node("AidContainer").gameObject;
        Coat = Coat != null ? Coat : Part("Coat"); LArmCoat = LArmCoat != null ? LArmCoat : Part("LArmCoat"); RArmCoat = RArmCoat != null ? RArmCoat : Part("RArmCoat");
        HairBack = HairBack != null ? HairBack : Part("HairBack"); HairFront = HairFront != null ? HairFront : Part("HairFront"); HeadWear = HeadWear != null ? HeadWear : Part("HeadWear");
        Brow = Brow != null ? Brow : Part("Brow"); Eyes = Eyes != null ? Eyes : Part("Eyes"); Mouth = Mouth != null ? Mouth : Part("Mouth");
        LWeapon = LWeapon != null ? LWeapon : Part("LWeapon"); RWeapon = RWeapon != null ? RWeapon : Part("RWeapon");
        // An empty colour list gets the Body part. That entry is null if the node found has no
        // SpriteRenderer.
        if (SpriteSkinColorList.Count <= 0) SpriteSkinColorList.Add(Part("Body"));
    }

    private Transform Node(string name)
    {
        var t = transform.Find(name);
        // Find with a plain name matches only direct children. Falling back to this transform
        // means Node never returns null, so the .gameObject calls in Awake do not fail.
        return t != null ? t : transform;
    }

    private SpriteRenderer Part(string name)
    {
        // When the child is absent, this reads the root's own SpriteRenderer, which may be null.
        return Node(name).GetComponent<SpriteRenderer>();
    }

    public void SetSortLayerName(string name)
    {
        // The array includes this object's own renderers, and passing true also reaches inactive
        // children.
        var renders = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renders.Length; i++) renders[i].sortingLayerName = name;
    }

    public void SetSortingOrder(int order)
    {
        var renders = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renders.Length; i++) renders[i].sortingOrder = order;
    }
}
