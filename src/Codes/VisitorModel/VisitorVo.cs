/// <summary>
/// 游客数据
/// </summary>
public class VisitorVo : RiskerVo
{
    public int FromTown;
    public long Hotel;
    public int ShoppingCount;
}
