public enum BattleEventType
{
    Finished,       // 战斗结束，参数 BattleResultType
    ProgressUpdate,
    LogUpdate,
}

/// <summary>
/// 战斗结果。BaseBattleParser 派发 Victory/Fail/Cancel，
/// 各模块回调用各自的名字，以下别名与之同值。
/// </summary>
public enum BattleResultType
{
    Victory,
    Fail,       // 队伍全灭
    Cancel,     // 撤回/成员全部离开
    ArmyDieOut = Fail,          // ExploreModel
    BattleFinish = Cancel,      // ExploreModel
    Escape = Fail,              // CaveModel
    TemporaryEscape = Cancel,   // CaveModel
    Failed = Fail,              // VisitorModel
    TeamWait = Cancel,          // VisitorModel
}
