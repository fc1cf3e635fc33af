/*
 * Keeps a part's sprite, its Anima2D sprite mesh and its bounds together.
 */
using UnityEngine;

/// <summary>
/// 换装部件图像缓存
/// </summary>
public class SkinCacheVo
{
    public Sprite Sprite;
    public Anima2D.SpriteMesh SpriteMesh;
    public Bounds Bounds;
}
