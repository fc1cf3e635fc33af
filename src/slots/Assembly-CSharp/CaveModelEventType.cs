public enum CaveModelEventType
{
    Start,      // 开始洞穴战斗
    Complete,   // 洞穴清理完成
}

public enum CaveEnemySpawnEventType
{
    Remove,     // 洞穴出怪全部消灭
}
