/// <summary>
/// 发布平台（CN国内，OA海外）
/// </summary>
public enum AppPlatformType
{
    PC,
    Android_CN,
    Android_OA,
    IOS_CN,
    IOS_OA,
}
