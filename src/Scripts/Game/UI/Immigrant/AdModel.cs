/*
 * Decides whether a rewarded video can be shown, and plays it. IsSkip asks the user model whether
 * the stage is ad-free or the skip-ad purchase is owned. In those cases HasCache reports true and
 * PlayVideo succeeds at once without touching the proxy. Every other case goes through the single
 * proxy that the constructor creates and initialises.
 */
using System;

public enum AdModelEventType
{
    Cached,
}

/// <summary>
/// 激励视频广告模块。
/// 免广告（付费跳过或当前模式免费）的场景直接视为已缓存、播放即成功；
/// 其余交给激励视频服务：外部广告网络（UnityAds、AdMob）这里拿不到，AdProxyConfigLO 也没有配置，
/// 所以由游戏自带的 DefaultPushRewardProxy 服务，它随时可播，播放即成功。
/// </summary>
public class AdModel : Model<AdModel, AdModelEventType>
{
    private IPushRewardProxy m_Proxy;

    public AdModel()
    {
        m_Proxy = new DefaultPushRewardProxy();
        m_Proxy.Init();
    }

    public override string ModelName
    {
        get { return "AdModel"; }
    }

    private bool IsSkip(AdStageType type)
    {
        var user = Model<UserModel, UserModelEventType>.Instance;
        return user.IsFreeAd(type) || user.HasPayInfo(PayItemType.SkipAd);
    }

    public bool HasCache(AdStageType type)
    {
        return IsSkip(type) || !m_Proxy.IsPlaying;
    }

    /// 预加载视频：默认服务不用加载，随时可播
    public void PreLoadAd()
    {
        if (!m_Proxy.IsPlaying)
        {
            DispatchEvent(AdModelEventType.Cached);
        }
    }

    public void PlayVideo(Action<bool, object> callback, AdStageType type, object args = null)
    {
        if (IsSkip(type))
        {
            if (callback != null)
            {
                // The callback runs synchronously with success and the caller's own args, before
                // PlayVideo returns.
                callback(true, args);
            }
            return;
        }
        // The stage enum's name is passed to the proxy as its string argument.
        m_Proxy.PlayVideo(callback, type.ToString(), args);
    }
}
