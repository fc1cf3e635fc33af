/*
 * Loads the game map scene while closing open UI, starting preloading and loading local data if
 * needed. A loading panel reads Progress from this stage, which stays at 90 percent or below until
 * the scene, local data and preloading are all done. ResCompleteHandler then closes the panel,
 * finishes the stage, enables the map entry component and starts the game music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMapStage : BaseStage,IProgressHandler
{
    public float Progress
    {
        get;
        set;
    }

    public override void Enter(string name, System.Action callback)
    {
        base.Enter(name, callback);

        UIManager.Instance.CloseAll();
        PreloadManager.Instance.Start();

        var args = new SceneLoadingPanel.LoadingPanelArgs(this, ResCompleteHandler);

        //加载本地数据
        if (!LocalDataMgr.Instance.HasInited)
        {
            m_IsLocalDataPrepare = false;
            LocalDataMgr.Instance.Load(LocalDataLoadCompleteHandler);
        }
        else
        {
            m_IsLocalDataPrepare = true;
        }

        UIManager.Instance.Open(typeof(SceneLoadingPanel), LayerType.Loading,args);
    }

    private void LocalDataLoadCompleteHandler()
    {
        m_IsLocalDataPrepare = true;
    }

    public override void OnLateUpdate(float deltaTime)
    {
        base.OnLateUpdate(deltaTime);

        if (m_IsLocalDataPrepare && m_IsLoaded)
        {
            // With scene and data ready, Progress is set to 1 only once preloading also reports 1.
            if(PreloadManager.Instance.Progress >= 1F)
            {
                ProgressHandlr(1);
            }
        }
    }

    protected override void ProgressHandlr(float progress)
    {
        if (!m_IsLocalDataPrepare || PreloadManager.Instance.Progress < 1F)
        {
            // For example, a scene progress of 0.9 with preloading unfinished is shown as 0.81.
            progress *= 0.9F;
        }
        Progress = progress;
    }

    private void ResCompleteHandler()
    {
        UIManager.Instance.Close(typeof(SceneLoadingPanel));
        LoadCompleteHandler();

        var rootGoList = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int i = 0, icount = rootGoList.Length; i < icount; i++)
        {
            var rootGo = rootGoList[i];
            // Only the first root object named MapRoot is used, and it must carry a MapEntry
            // component.
            if (rootGo.name == "MapRoot")
            {
                rootGo.GetComponent<MapEntry>().enabled = true;
                break;
            }
        }

        AudioManager.Instance.PlayBgm("GameBgm");
    }

    public override void Exit()
    {
        UIManager.Instance.CancelAllOpening();
        UIManager.Instance.CloseAll();

        base.Exit();
    }

    private bool m_IsLocalDataPrepare;
}
