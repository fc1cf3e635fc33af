/*
 * Keeps two lookup tables for actor ideas: one from each state to the default idea configs for it,
 * and one from each unit type to the state it starts in. Init builds each table once, on first
 * call.
 */
using System.Collections.Generic;

public class IdeaManager : Singleton<IdeaManager> {
    private Dictionary<IdeaStateType, List<Actor.IdeaParserConfigLO>> m_IdeaStore;
    private Dictionary<UnitType, IdeaStateType> m_DefaultIdeaStore;

    /// 各种状态下默认进入的想法
    public void Init() {
        if (m_IdeaStore == null) {
            m_IdeaStore = new Dictionary<IdeaStateType, List<Actor.IdeaParserConfigLO>>();
            var e = Actor.IdeaParserConfigLO.Dictionary.GetEnumerator();
            while (e.MoveNext()) {
                // Only configs flagged IsDefault are stored, and a config that lists several
                // states is added to the list of each of them.
                if (e.Current.Value.IsDefault) {
                    if (e.Current.Value.State != null) {
                        if (e.Current.Value.State.Count > 0) {
                            for (int i = 0; i < e.Current.Value.State.Count; i++) {
                                if (!m_IdeaStore.ContainsKey(e.Current.Value.State[i])) {
                                    m_IdeaStore.Add(e.Current.Value.State[i], new List<Actor.IdeaParserConfigLO>());
                                }

                                m_IdeaStore[e.Current.Value.State[i]].Add(e.Current.Value);
                            }
                        }
                    }
                }
            }

            e.Dispose();
        }

        if (m_DefaultIdeaStore == null) {
            m_DefaultIdeaStore = new Dictionary<UnitType, IdeaStateType>();
            
            // Risker starts in Idle; every other listed type starts in the state of the same name.
            m_DefaultIdeaStore.Add(UnitType.Risker, IdeaStateType.Idle);
            m_DefaultIdeaStore.Add(UnitType.Visitor, IdeaStateType.Visitor);
            m_DefaultIdeaStore.Add(UnitType.VisitorBus, IdeaStateType.VisitorBus);
            m_DefaultIdeaStore.Add(UnitType.WildEnemy, IdeaStateType.WildEnemy);
            m_DefaultIdeaStore.Add(UnitType.BattleEnemy, IdeaStateType.BattleEnemy);
            m_DefaultIdeaStore.Add(UnitType.BattleBox, IdeaStateType.BattleBox);
            m_DefaultIdeaStore.Add(UnitType.CaveSpawnEnemy, IdeaStateType.CaveSpawnEnemy);
        }
    }

    public IdeaStateType GetDefaultIdeaState(UnitType type) {
        // Init must have run first; a unit type missing from the table throws
        // KeyNotFoundException.
        return m_DefaultIdeaStore[type];
    }

    /// 获得状态想法
    public List<Actor.IdeaParserConfigLO> GetIdeaList(IdeaStateType stateType) {
        // Calls Init itself and returns the stored list instance rather than a copy, or null for a
        // state with no default ideas.
        Init();
        if (m_IdeaStore.ContainsKey(stateType)) {
            return m_IdeaStore[stateType];
        }

        return null;
    }
}
