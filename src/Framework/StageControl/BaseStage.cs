/*
 * Base for scene stages. Enter starts an asynchronous scene load and registers for late updates,
 * and OnLateUpdate passes load progress to the subclass until the load is done. The subclass later
 * calls LoadCompleteHandler to unregister and fire the caller's callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class BaseStage :IStage,IForceLateUpdate,IMonoHandler
{
    public bool IsLoaded { get { return m_IsLoaded; } }

    public virtual void Enter(string name, System.Action callback)
    {
        m_Callback = callback;
        m_AsyncOperation = SceneManager.LoadSceneAsync(name);
        UpdateManager.Instance.AddHandler(this);
    }

    public virtual void OnLateUpdate(float deltaTime)
    {
        if (!m_IsLoaded)
        {
            if (m_AsyncOperation == null) return;

            // Progress is reported before the done check, so the finishing frame still passes its
            // final value.
            ProgressHandlr(m_AsyncOperation.progress);

            if (m_AsyncOperation.isDone)
            {
                m_IsLoaded = true;
                m_AsyncOperation = null;
            }
        }
    }

    protected abstract void ProgressHandlr(float progress);

    protected virtual void LoadCompleteHandler()
    {
        UpdateManager.Instance.RemoveHandler(this);
        if (m_Callback != null)
        {
            // The field is cleared before the call, so the callback runs at most once even if it
            // reenters this stage.
            var callback = m_Callback;
            m_Callback = null;
            callback();
        }
    }

    public virtual void Exit()
    {
        m_IsLoaded = false;
        m_AsyncOperation = null;
        Resources.UnloadUnusedAssets();
    }

    protected System.Action m_Callback;

    protected bool m_IsLoaded;
    protected AsyncOperation m_AsyncOperation;
}
