/*
 * Loads the login scene, loads local data if needed, opens a loading panel that reads Progress,
 * and plays the opening music. After loading, ResCompleteHandler swaps the loading panel for the
 * login panel and finishes the stage through LoadCompleteHandler.
 */
using UnityEngine;

public class LoginStage : BaseStage, IProgressHandler
{
    public float Progress
    {
        get;
        set;
    }

    public override void Enter(string name, System.Action callback)
    {
        // The guide, tooltip and popup panels lose their exemption from CloseAll until local data
        // is ready, when LocalDataLoadCompleteHandler restores it.
        UIManager.Instance.RemoveCloseAllException(typeof(GuidePanel));
        UIManager.Instance.RemoveCloseAllException(typeof(TooltipPanel));
        UIManager.Instance.RemoveCloseAllException(typeof(PopMsgPanel));
        base.Enter(name, callback);

        var args = new SceneLoadingPanel.LoadingPanelArgs(this, ResCompleteHandler);

        //加载本地数据
        if (!LocalDataMgr.Instance.HasInited)
        {
            m_IsLocalDataPrepare = false;
            LocalDataMgr.Instance.Load(LocalDataLoadCompleteHandler);
        }
        else
        {
            // With data already loaded the handler runs at once, so the flag and exemptions are
            // set before the panel opens.
            LocalDataLoadCompleteHandler();
        }

        UIManager.Instance.Open(typeof(SceneLoadingPanel), LayerType.Loading, args);

        //播放BGM
        AudioManager.Instance.PlayBgm("OpBgm");
    }

    private void LocalDataLoadCompleteHandler()
    {
        m_IsLocalDataPrepare = true;
        UIManager.Instance.AddCloseAllException(typeof(GuidePanel));
        UIManager.Instance.AddCloseAllException(typeof(TooltipPanel));
        UIManager.Instance.AddCloseAllException(typeof(PopMsgPanel));
    }

    public override void OnLateUpdate(float deltaTime)
    {
        base.OnLateUpdate(deltaTime);

        if (m_IsLocalDataPrepare && m_IsLoaded)
        {
            ProgressHandlr(1);
        }
    }

    protected override void ProgressHandlr(float progress)
    {
        if (!m_IsLocalDataPrepare)
        {
            // Until local data is ready, Progress is 90 percent of the scene progress.
            progress *= 0.9F;
        }
        Progress = progress;
    }

    private void ResCompleteHandler()
    {
        UIManager.Instance.Close(typeof(SceneLoadingPanel));
        UIManager.Instance.Open(typeof(LoginPanel),LayerType.FullScreen);
        LoadCompleteHandler();
    }

    public override void Exit()
    {
        UIManager.Instance.CancelAllOpening();
        UIManager.Instance.CloseAll();

        base.Exit();
    }

    private bool m_IsLocalDataPrepare;
}
