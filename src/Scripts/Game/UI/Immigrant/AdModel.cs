using System;

public enum AdModelEventType
{
    Cached,
}

/// <summary>
/// 激励视频广告模块。
/// 免广告（付费跳过或当前模式免费）的场景直接视为已缓存、播放即成功；
/// 其余依赖外部广告服务，这里拿不到该服务：请求永远没有填充，所以不会有缓存，播放即失败。
/// </summary>
public class AdModel : Model<AdModel, AdModelEventType>
{
    private bool m_IsLoading;
    private bool m_IsCached;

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
        return IsSkip(type) || m_IsCached;
    }

    /// 预加载视频
    public void PreLoadAd()
    {
        if (m_IsCached || m_IsLoading)
        {
            return;
        }
        m_IsLoading = true;
        // 广告服务不可用：本次请求没有填充
        LoadCompleteHandler(false);
    }

    private void LoadCompleteHandler(bool filled)
    {
        m_IsLoading = false;
        m_IsCached = filled;
        if (filled)
        {
            DispatchEvent(AdModelEventType.Cached);
        }
        else
        {
            Singleton<LogMgr>.Instance.LogWarning("AdModel:", "广告没有填充");
        }
    }

    public void PlayVideo(Action<bool, object> callback, AdStageType type, object args = null)
    {
        bool result = false;
        if (IsSkip(type))
        {
            result = true;
        }
        else if (m_IsCached)
        {
            // 缓存的视频播放一次即用掉
            m_IsCached = false;
            result = true;
        }
        else
        {
            PreLoadAd();
        }
        if (callback != null)
        {
            callback(result, args);
        }
    }
}
