using UnityEngine;

/// <summary>
/// HUD元素（由HUDManager创建和回收）
/// </summary>
public interface IHUDElm
{
    void SetParent(Transform parent);
}
