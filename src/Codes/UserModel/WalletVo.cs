/// <summary>
/// Saved wallet balances plus AidCount, the number of gold aids already granted.
/// </summary>
public class WalletVo: BaseVo {
	public int Gold;
	public int Gem;
	public int Research;
	public int AidCount;
}
