/*
 * Runs save-data upgrade steps when a save from an older build is loaded. InitModelCacheData
 * registers the steps once and sorts them by version value through BaseVersionUpper.CompareTo. It
 * then reads the cached UserModelVo, and if that save's LastVersion is lower than the running
 * build, it runs, in ascending order, each step whose version is newer.
 */
using System.Collections.Generic;
using UnityEngine;

public class VersionUpperModel : Model<VersionUpperModel, BaseModelEvent>
{
    private List<IVersionUpper> m_UpperParsers = new List<IVersionUpper>();

    public override string ModelName
    {
        get { return "VersionUpperModel"; }
    }

    public override void InitModelCacheData()
    {
        // The list is filled only while it is empty, so initialising again does not register the
        // steps twice.
        if (m_UpperParsers.Count <= 0)
        {
            m_UpperParsers.Add(new VersionUpper_2_0_17());

            //进行按版本进行一次排序
            m_UpperParsers.Sort();
        }

        UserModelVo vo = Singleton<UserCacheMananger>.Instance.GetCacheStore<UserModelVo>(Model<UserModel, UserModelEventType>.Instance.ModelName);
        // No cached user data means there is nothing to upgrade.
        if (vo == null)
        {
            return;
        }

        //玩家最后一次游戏的版本号比当前版本低时触发版本数据更新
        if (GameUtils.IsVersionLower(vo.LastVersion))
        {
            string message = string.Format("使用了旧版本[{0}]的存档，当前版本[{1}]开始检查数据更新操作。",
                vo.LastVersion, Application.version);
            Singleton<LogMgr>.Instance.LogWarning(message);

            int versionValue = GameUtils.GetVersionValue(vo.LastVersion);
            for (int i = 0; i < m_UpperParsers.Count; ++i)
            {
                IVersionUpper parse = m_UpperParsers[i];
                // The comparison is strictly less-than, so a save whose version value equals a
                // step's version value skips that step.
                if (versionValue < parse.VersionValue)
                {
                    parse.Parser();
                }
            }
        }
    }

    public override void SaveCacheData()
    {
    }
}
