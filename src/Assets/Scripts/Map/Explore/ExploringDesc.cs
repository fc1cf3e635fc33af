/*
 * Shows a floating label over a map part being explored, with its percentage progress followed by
 * 0 to 3 cycling dots. Init places the label and starts a 1-second TimerHeap timer that calls
 * TimerHandler, which rewrites the text from the exploration's battle parser. Recover stops the
 * timer and parks the label under the resource cache for pool reuse.
 */
using UnityEngine;
using TMPro;

public class ExploringDesc : IPoolInstance
{
    private GameObject m_Root;
    private TextMeshPro m_Text;
    private uint m_TimerId;
    private ExploreVo m_Vo;
    private int m_DotCount;
    private const string ResName = "ExploringTextMesh";
    private const int DotMax = 3;

    public void Init(ExploreVo exploreVo)
    {
        m_Vo = exploreVo;
        // The label object is created once and kept across pool cycles; later Init calls only move
        // and reactivate it.
        if (m_Root == null)
        {
            var prefab = Singleton<GameResMgr>.Instance.GetPrefab(ResName, PrefabSubFolderName.MapTiles);
            m_Root = UnityEngine.Object.Instantiate(prefab) as GameObject;
            m_Text = m_Root.transform.Find("Text").GetComponent<TextMeshPro>();
        }

        MapPartVo targetPart = Model<MapModel, MapModelEventType>.Instance.GetMapPart(m_Vo.Id);
        m_Root.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
        m_Root.SetActive(true);
        Vector2 targetPosition = targetPart.PartRect.center;
        // The part's centre is truncated to a cell. For example, a rect from x 0 to 9 has centre
        // 4.5, giving cell 4.
        Vector2Int isometricPosition = new Vector2Int((int) targetPosition.x, (int) targetPosition.y);
        var position = Singleton<MapManager>.Instance.GetWorldPosition(isometricPosition);
        m_Root.transform.position = position;

        // Clearing first removes any timer from an earlier Init before a new id replaces it.
        ClearTimer();

        m_TimerId = Singleton<TimerHeap>.Instance.AddTimer(1f, TimerHandler);
    }

    private void ClearTimer()
    {
        m_DotCount = 0;
        if (m_TimerId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_TimerId);
            m_TimerId = 0;
        }
    }

    private void TimerHandler()
    {
        var parser = Singleton<BattleManager>.Instance.GetParser(m_Vo.ConfigVo.Index);
        // With no parser, both the text and the dot count stay as they were.
        if (parser != null)
        {
            string dot = "";
            for (int i = 0; i < m_DotCount; i++)
            {
                dot += ".";
            }
            string progress = LaMgr.GetLa("Explore_Desc_Progress");
            // The value is floored, so a progress of 0.456 shows as 45%.
            progress = StringUtils.ReplaceStr(progress, "%value%", Mathf.FloorToInt(parser.Progress * 100) + "%");
            m_Text.text = progress + dot;
            // The dot count runs 0, 1, 2, 3 and then back to 0.
            if (m_DotCount >= DotMax)
            {
                m_DotCount = 0;
            }
            else
            {
                m_DotCount++;
            }
        }
    }

    public void Impl()
    {
    }

    /// <summary>
    /// Init must have run first, since m_Root is created there.
    /// </summary>
    public void Recover()
    {
        ClearTimer();
        m_Root.SetActive(false);
        m_Root.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
    }
}
