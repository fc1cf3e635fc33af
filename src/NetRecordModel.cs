/*
 * Forwards game analytics to the TalkingData SDK. The session starts in InitModelCacheData with
 * the platform name, and every record method first calls CreateAccount so events are tied to the
 * current user's account.
 */
using Common;

public class NetRecordModel : Model<NetRecordModel, NetRecordModelEventType>
{
    private TDGAAccount m_Account;
    private string m_AccountID;

    public override string ModelName
    {
        get { return "NetRecordModel"; }
    }

    public override void InitModelCacheData()
    {
        TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_KEY", Model<UserModel, UserModelEventType>.Instance.AppPlatformType.ToString());
    }


    public void CreateAccount()
    {
        // Reuses the account object while the user ID is unchanged. A new ID or a cleared account
        // triggers a fresh SetAccount call.
        var accountID = Model<UserModel, UserModelEventType>.Instance.GetAccountID();
        if(m_AccountID != accountID || m_Account == null)
        {
            m_AccountID = accountID;
            m_Account = TDGAAccount.SetAccount(m_AccountID);
        }
    }

    public void RecordNewGame()
    {
        CreateAccount();
        // A new run sets an anonymous account at level 1 and uses the game mode type as the server
        // name.
        m_Account.SetAccountType(AccountType.ANONYMOUS);
        m_Account.SetAccountName(Model<UserModel, UserModelEventType>.Instance.UserName);
        m_Account.SetLevel(1);
        m_Account.SetGameServer(Model<UserModel, UserModelEventType>.Instance.GameModeLo.ModeType.ToString());
    }

    public void RecordLevel()
    {
        CreateAccount();
        // The level comes from the current explore rule.
        m_Account.SetLevel(Model<ExploreModel, ExploreModelEventType>.Instance.GetExploreRuleLo().Level);
    }

    public void RecordEvent(AnalyzeEventType type)
    {
        CreateAccount();
        TalkingDataGA.OnEvent(type.ToString(), null);
    }

    public void RecordEvent(string name)
    {
        CreateAccount();
        TalkingDataGA.OnEvent(name, null);
    }

    public void RecordTaskComplete(int id)
    {
        CreateAccount();
        TDGAMission.OnCompleted(id.ToString());
    }

    /// <summary>
    /// Nothing is saved for this model.
    /// </summary>
    public override void SaveCacheData()
    {
        
    }

    public override void ClearCacheData()
    {
        // Reset so the next record call creates the account again.
        m_Account = null;
        m_AccountID = "";
        base.ClearCacheData();
    }
}
