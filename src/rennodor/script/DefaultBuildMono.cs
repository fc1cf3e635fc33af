/*
 * Holds the facing, isometric grid position and footprint of a build placed in a scene; Size
 * defaults to one by one.
 */
using UnityEngine;

/// <summary>
/// 场景里预先摆放的建筑：启动时把朝向、位置和占地交给 BuildProxy
/// （只在编辑器场景里摆放；抽象类，空白预制体不会凭空带上它）
/// </summary>
public abstract class DefaultBuildMono : MonoBehaviour
{
    public DirectionType Direction = DirectionType.RightDown;
    public Vector2Int IsoPosition;
    public Vector2Int Size = Vector2Int.one;
}
