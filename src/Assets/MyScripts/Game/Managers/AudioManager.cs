/*
 * Both audio sources live on one object that is made on first use and kept across scene loads. The
 * first setup also subscribes to the user model's music toggle, so every later toggle starts or
 * stops the music. PlayBgm swaps the clip and then applies the current music setting. PlaySound
 * does nothing while sound is off, before any setup happens.
 */
using UnityEngine;

/// <summary>
/// 音频管理：背景音乐和音效，遵循设置中的开关，音频从Resources/Audios加载
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    private AudioSource m_BgmSource;
    private AudioSource m_SoundSource;

    private void InitSources()
    {
        if (m_BgmSource != null) return;

        var go = new GameObject("AudioManager");
        GameObject.DontDestroyOnLoad(go);
        m_BgmSource = go.AddComponent<AudioSource>();
        m_BgmSource.loop = true;
        m_SoundSource = go.AddComponent<AudioSource>();
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.MusicEnabledUpdate, MusicEnabledUpdateHandler);
    }

    public void PlayBgm(string name)
    {
        InitSources();
        m_BgmSource.clip = Resources.Load<AudioClip>("Audios/" + name);
        MusicEnabledUpdateHandler(null, null);
    }

    public void PlaySound(string name)
    {
        if (!Model<UserModel, UserModelEventType>.Instance.SoundEnabled) return;

        InitSources();
        m_SoundSource.PlayOneShot(Resources.Load<AudioClip>("Audios/" + name));
    }

    private void MusicEnabledUpdateHandler(IEventListener<UserModelEventType> target, object args)
    {
        if (Model<UserModel, UserModelEventType>.Instance.MusicEnabled)
            m_BgmSource.Play();
        else
            m_BgmSource.Stop();
    }
}
