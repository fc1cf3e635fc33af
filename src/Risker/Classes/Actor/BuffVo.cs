/// <summary>
/// Buff数据
/// </summary>
public class BuffVo : BaseVo
{
    public long Id;
    // BuffConfigLO的id
    public int BaseId;
    // 剩余时长（秒）
    public float LeftTime;
}
