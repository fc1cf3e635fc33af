//======================================================
// 用途:头顶感叹
//======================================================

using UnityEngine;

/// <summary>
/// 人物头顶头像
/// </summary>
public class PopFeelingProParser : IActorProParser
{
    public int GetValue(IActor actor)
    {
        RiskerActor risker = actor as RiskerActor;
        // Non-risker actors return 0; a risker returns 1 only when not in battle, not rescued and
        // the timer timestamp has passed its ThinkTimeCd.
        if (risker != null)
            if (risker.BattleIndex <= 0 && !risker.IsRescued && Singleton<TimerHeap>.Instance.Timestamp > risker.ThinkTimeCd)
            {
                return 1;
            }
        // 因为客栈游客也有个人魅力, 所以不能简单判断 LoginUser
        return 0;
    }
}
