using UnityEngine;

/// <summary>
/// 场景里预先摆放的建筑：启动时把朝向、位置和占地交给 BuildProxy
/// </summary>
public class DefaultBuildMono : MonoBehaviour
{
    public DirectionType Direction = DirectionType.RightDown;
    public Vector2Int IsoPosition;
    public Vector2Int Size = Vector2Int.one;
}
