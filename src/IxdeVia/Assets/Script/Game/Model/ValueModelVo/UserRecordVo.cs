/*
 * Lifetime record of one game. UserModel copies level, buildings, days, time and residents into it
 * on each day change and save, and accumulates gold, research, visits, kills and consumption as
 * they are logged.
 */
using UnityEngine;

public class UserRecordVo
{
    public string Name;
    public GameModeType ModeType;
    public int Level;
    public int BuildAmount;
    public int VisitAmount;
    public int PassDay;
    public float PassTime;
    public int Gold;
    public int Research;
    public int ResearchReward;
    public int Resident;
    public int ResidentMax;
    public int KillEnemy;
    public int RiskerConsumeAmount;
    public int RiskerConsumeGold;
    public int VisitorConsumeGold;
}
