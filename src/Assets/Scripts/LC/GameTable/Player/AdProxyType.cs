/// <summary>
/// 广告服务提供方（配置表按名字解析）
/// </summary>
public enum AdProxyType
{
    UnityAds,
    AdMob,
}
