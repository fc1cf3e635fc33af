/*
 * Upgrades a save older than 2.0.17. It copies the consume totals from the obsolete HistoryVo into
 * RecordVo, turns positive lifetime Gold and Research values negative, and writes the user data
 * back to the cache under UserModel's name.
 */
using UnityEngine;

public class VersionUpper_2_0_17 : BaseVersionUpper
{
    public override void Parser()
    {
        base.Parser();

        UserModelVo vo = Singleton<UserCacheMananger>.Instance.GetCacheStore<UserModelVo>(Model<UserModel, UserModelEventType>.Instance.ModelName);
        if (vo != null)
        {
            if (vo.HistoryVo != null && vo.RecordVo != null)
            {
                vo.RecordVo.RiskerConsumeAmount = vo.HistoryVo.RiskerConsumeAmount;
                vo.RecordVo.RiskerConsumeGold = vo.HistoryVo.RiskerConsumeGold;
                vo.RecordVo.VisitorConsumeGold = vo.HistoryVo.VisitorConsumeGold;

                // Only positive values are flipped: Gold 500 becomes -500, while Gold -500 stays
                // unchanged.
                if (vo.RecordVo.Gold > 0)
                {
                    vo.RecordVo.Gold = -Mathf.Abs(vo.RecordVo.Gold);
                }

                if (vo.RecordVo.Research > 0)
                {
                    vo.RecordVo.Research = -Mathf.Abs(vo.RecordVo.Research);
                }
            }
        }

        Singleton<UserCacheMananger>.Instance.SaveCache(Model<UserModel, UserModelEventType>.Instance.ModelName, null, vo);
    }

    public override string Version
    {
        get { return "2.0.17"; }
    }
}
