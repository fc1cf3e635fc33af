/// <summary>
/// Wallet events, one per balance: gold, gem and research.
/// </summary>
public enum WalletModelEvent
{
    GoldUpdate,
    GemUpdate,
    ResearchUpdate,
}
