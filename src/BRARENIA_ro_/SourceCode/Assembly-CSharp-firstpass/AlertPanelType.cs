/// <summary>
/// Kinds of alert panel: plain alert, yes/no, video, free video and pay.
/// </summary>
public enum AlertPanelType
{
    Alert,
    YesOrNo,
    Video,
    FreeVideo,
    Pay,
}
