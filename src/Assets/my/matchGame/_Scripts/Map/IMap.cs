/// <summary>
/// 地图接口：瓦块规则按周围的瓦块和建筑取图
/// </summary>
public interface IMap
{
    MapTile GetTile(int x, int y);

    BuildProxy GetProxy(int x, int y);
}
