/// <summary>
/// Game mode enum with a single value, Normal.
/// </summary>
public enum GameModeType
{
    Normal,
}
