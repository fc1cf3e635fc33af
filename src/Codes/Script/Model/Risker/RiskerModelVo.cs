/*
 * Data holder for the risker model: a store keyed by long id, resident ids, the immigrant list and
 * refresh and acceptance counters.
 */
using System.Collections.Generic;

/// <summary>
/// 族人模型缓存
/// </summary>
public class RiskerModelVo : BaseVo
{
    public Dictionary<long, RiskerVo> Store = new Dictionary<long, RiskerVo>();
    public List<long> ResidentList = new List<long>();
    public List<RiskerVo> ImmigrantList = new List<RiskerVo>();
    public int ImmigrantRefreshDay;
    public float OnceRefreshTime;
    public int TotalAccept;
}
