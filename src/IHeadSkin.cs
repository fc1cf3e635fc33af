/*
 * Contract for a resident's portrait visual. It binds to a ResidentActor under a parent, redraws
 * through UpdateSkin, and exposes direction, scale, visibility, layer and sort order.
 */
using UnityEngine;

/// <summary>
/// 头像外观接口
/// </summary>
public interface IHeadSkin
{
    void Init(ResidentActor actor, Transform parent);
    void UpdateSkin();
    DirectionType Direction { get; set; }
    float Scale { get; set; }
    bool Visible { get; set; }
    int Layer { get; set; }
    int SortOrder { get; set; }
    GameObject DisplayObject { get; }
}
