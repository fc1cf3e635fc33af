/*
 * Pairs a battle-result callback with the extra arguments to pass to it.
 */
using System;

public class BattleCallbackVo
{
    public Action<BattleResultType, object[]> Callback;

    public object[] Args;

    public BattleCallbackVo()
    {
    }
}
