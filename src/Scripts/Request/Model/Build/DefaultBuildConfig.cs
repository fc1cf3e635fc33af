using System;

/// <summary>
/// 地图默认建筑配置
/// </summary>
[Serializable]
public class DefaultBuildConfig
{
    public int BaseId;      // BuildConfigLO id
    public int x;
    public int y;
    public DirectionType Direction;
}
