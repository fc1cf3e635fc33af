/*
 * Draws one save-file slot and runs its load and save buttons. The slot index and the save-or-load
 * mode come from the open arguments. Refresh asks UserCacheMananger for that slot's file, then
 * shows either its details or an empty note and picks the buttons to show for the mode. In slot 0
 * the save button is grayed and saving does nothing. Loading closes the file panel and then loads
 * the game. Saving to an occupied slot first asks for confirmation.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UserFileItemSubPanel : SubPanel 
{
    private int m_Index;
    private FileVo m_Vo;
//========Title
    private GameObject m_FileInfosGo;
    private GameObject m_AutoSaveTitle;
    private GameObject m_ManualSaveTitle;
    private Text m_ManualTitleText;
//========File Info
    private Text m_NameText;
    private Text m_GameTimeText;
    private Text m_SaveTimeText;
    private Text m_GoldText;
    private Text m_ResearchText;
    private Text m_PeopleText;
//========Btn
    private GameButton m_LoadBtn;       // 读档按钮
    private GameButton m_SaveBtn;       // 存档按钮
//======= Empty
    private GameObject m_EmptyGo;
    private ImageGrayFx m_SaveGrayFx;
    private UserFilePanelType m_Type;

    protected override void Init()
    {
        base.Init();
        m_FileInfosGo = opLogicBase.GetGameObject("FileInfos");
        m_AutoSaveTitle = opLogicBase.GetGameObject("AutoTitleImage");
        m_ManualSaveTitle = opLogicBase.GetGameObject("ManualTitleImage");
        m_ManualTitleText = opLogicBase.GetComponent<Text>("ManualTitleText");
        m_NameText = opLogicBase.GetComponent<Text>("NameInfoText");
        m_GameTimeText = opLogicBase.GetComponent<Text>("GameTimeText");
        m_SaveTimeText = opLogicBase.GetComponent<Text>("SaveTimeText");
        m_GoldText = opLogicBase.GetComponent<Text>("GoldText");
        m_ResearchText = opLogicBase.GetComponent<Text>("ResearchText");
        m_PeopleText = opLogicBase.GetComponent<Text>("PeopleText");
        m_EmptyGo = opLogicBase.GetGameObject("EmptyDescText");
        m_LoadBtn = opLogicBase.GetComponent<GameButton>("LoadBtn");
        m_SaveBtn = opLogicBase.GetComponent<GameButton>("SaveBtn");
        m_SaveGrayFx = opLogicBase.GetComponent<ImageGrayFx>("SaveBtn");
    }

    public override void Open(params object[] arg)
    {
        // Arguments arrive as index first, then panel type, matching UserFilePanel's AddElm call.
        // Both are stored before base.Open, so anything it triggers sees them.
        m_Index = (int)arg[0];
        m_Type = (UserFilePanelType)arg[1];
        base.Open(arg);
    }

    public override void Refresh()
    {
        base.Refresh();

        if (m_Index == 0)  // 自动存档
        {
            m_AutoSaveTitle.SetActive(true);
            m_ManualSaveTitle.SetActive(false);
            // SaveClickHandler refuses slot 0 on its own, so this gray look is not what blocks
            // saving.
            m_SaveGrayFx.enabled = true;
        }
        else
        {
            m_SaveGrayFx.enabled = false;
            m_AutoSaveTitle.SetActive(false);
            m_ManualSaveTitle.SetActive(true);
            string text = LaMgr.GetLa("UserFilePanel_FreeArchiveText");
            // For slot 2, the %value% placeholder in the localized text becomes "2"; manual slots
            // show their own index, starting at 1.
            text = StringUtils.ReplaceStr(text, "%value%", m_Index.ToString());
            m_ManualTitleText.text = text;
        }

        var vo = Singleton<UserCacheMananger>.Instance.GetFileVo(m_Index);
        if (vo != null)
        {
            m_FileInfosGo.SetActive(true);
            m_EmptyGo.SetActive(false);
            GameModeConfigLO gameModeLo = Model<UserModel, UserModelEventType>.Instance.GetGameModeLo(vo.ModeType);
            // The mode name is looked up from the file's ModeType and appended with "[" and "]"
            // passed as delimiters.
            m_NameText.text = vo.Name + GameUtils.GetGameModeColorName(gameModeLo,"[","]");
            m_GameTimeText.text = vo.GameDate;
            m_SaveTimeText.text = vo.SaveDate;
            m_GoldText.text = StringUtils.GetSimpleValue(vo.Gold, false);
            m_ResearchText.text = StringUtils.GetSimpleValue(vo.Research, false);
            // Shown as current over maximum, for example 12/40.
            m_PeopleText.text = vo.Resident + "/" + vo.ResidentMax;

            switch (m_Type)
            {
                case UserFilePanelType.Save:
                    m_LoadBtn.gameObject.SetActive(false);
                    // An existing auto-save cannot be overwritten from here, so its save button is
                    // hidden in save mode.
                    if(m_Index == 0)
                    {
                        m_SaveBtn.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_SaveBtn.gameObject.SetActive(true);
                    }
                    break;
                case UserFilePanelType.Load:
                    m_LoadBtn.gameObject.SetActive(true);
                    m_SaveBtn.gameObject.SetActive(false);
                    break;
            }
        }
        else
        {
            m_FileInfosGo.SetActive(false);
            m_EmptyGo.SetActive(true);
            // An empty slot has nothing to load. In save mode its save button stays visible, even
            // on slot 0, where the click handler ignores it.
            switch (m_Type)
            {
                case UserFilePanelType.Save:
                    m_LoadBtn.gameObject.SetActive(false);
                    m_SaveBtn.gameObject.SetActive(true);
                    break;
                case UserFilePanelType.Load:
                    m_LoadBtn.gameObject.SetActive(false);
                    m_SaveBtn.gameObject.SetActive(false);
                    break;
            }
        }
    }

    #region UI事件
    //载入事件
    void LoadClickHandler(PointerEventData eData)
    {
        //没有文件
        var fileVo = Singleton<UserCacheMananger>.Instance.GetFileVo(m_Index);
        // The file is fetched again at click time instead of relying on what Refresh saw, so a
        // slot emptied since then does nothing.
        if (fileVo == null)
        {
            return;
        }

        UIManager.Instance.Close(typeof(UserFilePanel),false);

        //加载文档
        GameLogicManager.Instance.LoadGame(m_Index);
    }
    //存储事件
    void SaveClickHandler(PointerEventData eData)
    {
        //只能在游戏中存档
        if (StageManager.Instance.CurStageType != StageType.Game)
        {
            return;
        }

        // Slot 0 is never written from this panel.
        if (m_Index == 0)
            return;

        //如果已经存在，就弹出提示
        if (Singleton<UserCacheMananger>.Instance.GetFileVo(m_Index) != null)
        {
            // The overwrite reaches SureSaveHandler only through the alert's confirm handler.
            AlertPanel.Alert(AlertPanelType.YesOrNo, LaMgr.GetLa("UserFile_Alert_Overly"), TextAnchor.MiddleCenter).AddSureHandler(SureSaveHandler);
        }
        else
        {
            // An empty slot skips the prompt; null stands in for the alert arguments, which go
            // unused.
            SureSaveHandler(null);
        }
    }

    /// <summary>
    /// Shared by the direct path and the confirm path; it ignores its arguments and writes slot
    /// m_Index.
    /// </summary>
    void SureSaveHandler(object[] args)
    {
        //先保存Model
        Singleton<ModelManager>.Instance.SaveModelCacheData();
        //保存存档
        Singleton<UserCacheMananger>.Instance.SaveFile(m_Index);
        //气泡提示
        Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("UserFile_Pop_SaveSucceed"));
    }
    #endregion

    #region 链式调用
    protected override void AddEvent()
    {
        base.AddEvent();
        // Both buttons stay bound even while hidden; Refresh only toggles their visibility.
        UIEventListener.Get(m_LoadBtn.gameObject,"Click_MapDown").onClick = LoadClickHandler;
        UIEventListener.Get(m_SaveBtn.gameObject, "Click_MapDown").onClick = SaveClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        UIEventListener.Get(m_LoadBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_SaveBtn.gameObject, "Click_MapDown").onClick = null;
    }
    #endregion
}
