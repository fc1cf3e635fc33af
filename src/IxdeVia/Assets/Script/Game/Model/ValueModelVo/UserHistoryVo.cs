/*
 * Older consume totals, copied into UserRecordVo by the 2.0.17 upgrade step.
 */
using UnityEngine;

public class UserHistoryVo
{
    public int RiskerConsumeAmount;
    public int RiskerConsumeGold;
    public int VisitCount;
    public int VisitorConsumeGold;
}
