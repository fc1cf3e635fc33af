/// <summary>
/// Chooses whether the user file panel loads or saves.
/// </summary>
public enum UserFilePanelType
{
    Load,
    Save,
}
