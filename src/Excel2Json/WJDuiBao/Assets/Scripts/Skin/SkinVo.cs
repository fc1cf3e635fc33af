/// <summary>
/// 皮肤数据
/// </summary>
public class SkinVo : BaseVo
{
    // 所属单位Id
    public long Id;
    public string Name;
    public string PrefabName;
    // 是否反向
    public bool IsReverse;
}
