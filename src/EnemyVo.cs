using System.Collections.Generic;

/// <summary>
/// 怪物数据
/// </summary>
public class EnemyVo : ActorVo
{
    public bool IsBoss;
    public List<jsonDataLo.RewardLo> Rewards;   // 击杀奖励
}
