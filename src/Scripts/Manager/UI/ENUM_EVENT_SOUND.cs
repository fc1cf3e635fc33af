/// <summary>
/// 界面点击音效名
/// </summary>
public enum ENUM_EVENT_SOUND
{
    Close_Page,
}
