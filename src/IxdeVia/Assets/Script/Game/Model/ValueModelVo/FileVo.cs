/// <summary>
/// Summary of one save slot: name, game and save dates, gold, research, residents, assigned file,
/// version, and game mode (Normal by default).
/// </summary>
public class FileVo : BaseVo
{
    public int Index;
    public string Name;
    public string GameDate;
    public string SaveDate;
    public int Gold;
    public int Research;
    public int Resident;
    public int ResidentMax;
    public string AssignFile;
    public string Version;
    public GameModeType ModeType = GameModeType.Normal;
}
