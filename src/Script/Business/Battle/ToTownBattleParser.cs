/// <summary>
/// A battle stage that uses the base stage behaviour unchanged.
/// </summary>
public class ToTownBattleParser : BaseBattleParser { }
