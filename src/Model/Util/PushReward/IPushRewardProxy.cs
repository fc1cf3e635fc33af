/*
 * Rewarded-video service contract covering setup, playing a video that answers through a callback,
 * and teardown.
 */
using System;

/// <summary>
/// 激励视频服务
/// </summary>
public interface IPushRewardProxy
{
    void Init();
    void PlayVideo(Action<bool, object> callback, string sid, object args);
    bool IsPlaying { get; }
    void Destroy();
}
