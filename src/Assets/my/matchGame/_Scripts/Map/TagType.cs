/// <summary>
/// 碰撞体的Tag（名字即Unity的Tag）
/// </summary>
public enum TagType
{
    MapTile,
    MapBuild,
    MapActor,
    InputActor,
}
