using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// 战斗飘字（伤害/治疗数值），播放完派发 Complete
/// </summary>
public class BattleMathValue : EventListener<BattleMathType>, IPoolInstance
{
    /// <summary>
    /// Created once on the first Play and reused across pool cycles.
    /// </summary>
    private GameObject m_Root;
    private TextMeshPro m_Text;
    private Sequence m_Sequence;

    private const float Duration = 0.6f;
    private const float MoveSize = 0.3f;

    /// <summary>
    /// Pooled floating number. Play creates a TextMeshPro object on the first call. Each call then
    /// sets the text and colour, reparents, positions and scales the object, and runs a DOTween
    /// sequence that rises, waits 0.2 s and dispatches Complete. Recover kills any running
    /// sequence, drops listeners, hides the object and parks it under the cache transform for
    /// reuse.
    /// </summary>
    public void Play(int value, Color color, Transform parent, Vector3 position, float scale)
    {
        if (m_Root == null)
        {
            m_Root = new GameObject("BattleMathValue");
            m_Text = m_Root.AddComponent<TextMeshPro>();
        }
        // Positive values get an explicit '+': 5 gives "+5", -3 gives "-3", and 0 gives "0".
        m_Text.text = value > 0 ? "+" + value : value.ToString();
        m_Text.color = color;
        m_Root.transform.SetParent(parent);
        m_Root.transform.position = position;
        m_Root.transform.localScale = new Vector3(scale, scale, scale);
        m_Root.SetActive(true);

        // Kills a sequence left over from an earlier Play, so its callback cannot dispatch
        // Complete for this one.
        ClearTweener();
        // The rise scales with size. At scale 2 the text climbs 0.3 * 2 = 0.6 units over 0.6 s,
        // then holds for 0.2 s.
        m_Sequence = DOTween.Sequence()
            .Append(m_Root.transform.DOMoveY(position.y + MoveSize * scale, Duration).SetEase(Ease.OutBack))
            .AppendInterval(0.2f)
            .AppendCallback(PlayDoneHandler)
            .Play();
    }

    private void PlayDoneHandler()
    {
        // The reference is cleared before dispatch, so a listener that recovers this instance does
        // not Kill the sequence that just finished.
        m_Sequence = null;
        DispatchEvent(BattleMathType.Complete);
    }

    private void ClearTweener()
    {
        if (m_Sequence != null)
        {
            m_Sequence.Kill();
            m_Sequence = null;
        }
    }

    public void Impl()
    {
    }

    public void Recover()
    {
        ClearTweener();
        ClearEventListener();
        if (m_Root != null)
        {
            m_Root.SetActive(false);
            m_Root.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
        }
    }
}
