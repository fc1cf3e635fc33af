/*
 * Holds one stage object per StageType and switches between them, exiting the current stage before
 * entering the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageManager : Singleton<StageManager>
{
    public StageType CurStageType
    {
        get { return m_CurStageType; }
    }

    public void Init()
    {
        // The ContainsKey checks let Init run more than once without a duplicate-key exception.
        if (!m_StageDic.ContainsKey(StageType.Login))
        {
            m_StageDic.Add(StageType.Login, new LoginStage());
        }

        if (!m_StageDic.ContainsKey(StageType.Game))
        {
            m_StageDic.Add(StageType.Game, new GameMapStage());
        }
    }

    public bool ChangeStage(StageType type,System.Action callback = null)
    {
        if (m_CurStage != null)
        {
            m_CurStage.Exit();
            m_CurStage = null;
        }

        // On an unknown type the old stage has already exited and m_CurStage stays null, while
        // m_CurStageType keeps its previous value.
        m_StageDic.TryGetValue(type, out m_CurStage);
        if (m_CurStage == null)
        {
            Debug.LogWarning("切换场景失败，不存在对应的场景：" + type.ToString());
            return false;
        }

        if(m_CurStage != null)
        {
            // The enum member's name is used as the scene name to load, so each StageType name
            // must match a scene.
            m_CurStage.Enter(type.ToString(), callback);
            m_CurStageType = type;
        }

        return true;
    }

    private Dictionary<StageType, IStage> m_StageDic = new Dictionary<StageType,IStage>();

    private IStage m_CurStage;
    private StageType m_CurStageType;
}
