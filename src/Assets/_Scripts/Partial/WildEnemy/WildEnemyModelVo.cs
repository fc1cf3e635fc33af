/*
 * Saved state: cleared group count, last spawn day, and live groups keyed by id.
 */
using System.Collections.Generic;

/// <summary>游荡模块数据对象。</summary>
public class WildEnemyModelVo : BaseVo
{
    public int KillWave;
    public int SpawnDay;
    public Dictionary<long, WildEnemyGroupVo> Store = new Dictionary<long, WildEnemyGroupVo>();
}
