/*
 * Runs the settings popup. Init looks up the child widgets by name, Open calls Refresh and writes
 * the version line, AddEvent binds the clicks and RemoveEvent unbinds them. Refresh enables or
 * grays each action depending on whether StageManager reports the Game stage, and each click
 * handler repeats that stage check before acting. The music and sound toggles write straight to
 * UserModel, and the check images follow through UserModel update events. Tapping the title text
 * four times, or the version text six times, within one TimerHeap window opens a log console or a
 * debug login panel.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingPanel : Panel
{
    private Text m_TitleText;
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private GameObject m_MusicBtnGo;
    private GameObject m_SoundBtnGo;
    private GameObject m_MusicSelectImg;
    private GameObject m_SoundSelectImg;
    private Text m_VerstionText;
    private GameButton m_SaveBtn;
    private GameButton m_DisplaySettingBtn;
    private GameButton m_LanguageBtn;
    private GameButton m_BackToMainBtn;
    private GameButton m_PrivacyPolicyBtn;

    /// <summary>
    /// These gray effects sit on the same objects as the matching GameButtons. Refresh always sets
    /// each one to the opposite of its button's enabled flag, except the display-setting effect,
    /// whose button's enabled flag Refresh never touches.
    /// </summary>
    private BtnGrayFx m_SaveBtnGrayFx;
    private BtnGrayFx m_DisplaySettingBtnGrayFx;
    private BtnGrayFx m_LanguageBtnFx;
    private BtnGrayFx m_BackToMainBtnGrayFx;

    private Text m_LanguageBtnText;

    /// <summary>
    /// 每次最后一次Log点击开始算起的倒数计时器Id，超时或者触发Log面板后重置
    /// </summary>
    private uint m_LogTimerId;

    /// <summary>
    /// 每次最后一次Debug点击开始算起的倒数计时器Id，超时或者触发Debug面板后重置
    /// </summary>
    private uint m_DebugTimerId;

    /// <summary>
    /// 点击LogButton的次数，每次打开后清零
    /// </summary>
    private int m_LogClickCount;

    /// <summary>
    /// 点击DebugButton的次数，每次打开后清零
    /// </summary>
    private int m_DebugClickCount;

    /// <summary>
    /// 打开Log面板的连续点击次数
    /// </summary>
    private const int LogClickMax = 4;

    /// <summary>
    /// 打开Debug面板的连续点击次数
    /// </summary>
    private const int DebugClickMax = 6;

    /// <summary>
    /// Widgets are bound by child name. The save, display-setting, language and back-to-main
    /// GameButton and BtnGrayFx are read from the same named objects, so renaming one of those
    /// children means changing both lookups.
    /// </summary>
    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_TitleText = opLogicBase.GetComponent<Text>("TitleText");

        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_MusicBtnGo = opLogicBase.GetGameObject("MusicInfo");
        m_SoundBtnGo = opLogicBase.GetGameObject("SoundInfo");
        m_SaveBtn = opLogicBase.GetComponent<GameButton>("SaveBtn");
        m_DisplaySettingBtn = opLogicBase.GetComponent<GameButton>("DisplaySettingBtn");
        m_LanguageBtn = opLogicBase.GetComponent<GameButton>("LanguageBtn");
        m_BackToMainBtn = opLogicBase.GetComponent<GameButton>("BackToMainBtn");
        m_PrivacyPolicyBtn = opLogicBase.GetComponent<GameButton>("PrivacyPolicyBtn");

        m_SaveBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("SaveBtn");
        m_DisplaySettingBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("DisplaySettingBtn");
        m_LanguageBtnFx = opLogicBase.GetComponent<BtnGrayFx>("LanguageBtn");
        m_BackToMainBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("BackToMainBtn");
        //Info
        m_VerstionText = opLogicBase.GetComponent<Text>("VersionText");
        m_LanguageBtnText = opLogicBase.GetComponent<Text>("LanguageBtnText");
        m_MusicSelectImg = opLogicBase.GetGameObject("MusicSelectImg");
        m_SoundSelectImg = opLogicBase.GetGameObject("SoundSelectImg");
    }


    /// <summary>
    /// Refresh runs on every open, so the stage-dependent button states and the language label are
    /// recomputed each time instead of being kept from Init.
    /// </summary>
    public override void Open(object[] args=null)
    {
        base.Open(args);
        Refresh();

        // The version line joins Application.version with the UserModel platform type in
        // parentheses. The same platform value decides in Refresh whether the display-setting
        // button is shown.
        m_VerstionText.text = "Version: Beta " + Application.version + "(" + Model<UserModel, UserModelEventType>.Instance.AppPlatformType + ")";
    }

    private void Refresh()
    {
        // In the Game stage, saving and going back to main are allowed and the language change is
        // grayed out; outside it the reverse holds. The click handlers test the same stage
        // condition themselves, so editing only this block does not change which actions actually
        // run.
        if (Singleton<StageManager>.Instance.CurStageType == StageType.Game)
        {
            m_SaveBtn.enabled = true;
            m_SaveBtnGrayFx.enabled = false;

            m_LanguageBtn.enabled = false;
            m_LanguageBtnFx.enabled = true;

            m_BackToMainBtn.enabled = true;
            m_BackToMainBtnGrayFx.enabled = false;

            m_DisplaySettingBtnGrayFx.enabled = true;
        }
        else
        {
            m_SaveBtn.enabled = false;

            m_BackToMainBtn.enabled = false;

            m_LanguageBtn.enabled = true;
            m_LanguageBtnFx.enabled = false;

            m_SaveBtnGrayFx.enabled = true;
            m_BackToMainBtnGrayFx.enabled = true;
            m_DisplaySettingBtnGrayFx.enabled = false;
        }

        // The display-setting button is shown only when the platform is PC and is hidden on every
        // other platform.
        if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC)
        {
            m_DisplaySettingBtn.gameObject.SetActive(true);
        }
        else
        {
            m_DisplaySettingBtn.gameObject.SetActive(false);
        }

        // Called directly with default arguments so the check images match UserModel on open, not
        // only after an update event.
        SoundUpdateHandler();

        // Takes the first language setting entry whose LanguageType equals the current LaMgr
        // language and puts its Name in place of %name% in the localized label. When no entry
        // matches, the label keeps whatever text it already had.
        string langNameDesc = LaMgr.GetLa("SettingPanel_LanguageBtnText");
        Language.LanguageSettingLO langLo = null;
        foreach (KeyValuePair<int, Language.LanguageSettingLO> pair in Language.LanguageSettingLO.Dictionary)
        {
            if (pair.Value.LanguageType == LaMgr.LanguageType)
            {
                langLo = pair.Value;
                break;
            }
        }
        if (langLo!=null)
        {
            langNameDesc = StringUtils.ReplaceStr(langNameDesc, "%name%", langLo.Name);
            m_LanguageBtnText.text = langNameDesc;
        }

        // Hidden on every refresh, whatever the stage or platform.
        m_PrivacyPolicyBtn.gameObject.SetActive(false);

    }


    /// <summary>
    /// Serves both as the UserModel listener for the music and sound events and as a direct call.
    /// Either way it reads both flags, so one handler keeps both images in step.
    /// </summary>
    private void SoundUpdateHandler(IEventListener<UserModelEventType> target = null, object args = null)
    {
        m_MusicSelectImg.gameObject.SetActive(Model<UserModel, UserModelEventType>.Instance.MusicEnabled);
        m_SoundSelectImg.gameObject.SetActive(Model<UserModel, UserModelEventType>.Instance.SoundEnabled);
    }


    //Music开关
    private void ClickMusicBtnHandler(PointerEventData eData)
    {
        // Only flips the model flag. The check image is redrawn by SoundUpdateHandler, which runs
        // on Open and on the MusicEnabledUpdate event.
        Model<UserModel, UserModelEventType>.Instance.MusicEnabled = !Model<UserModel, UserModelEventType>.Instance.MusicEnabled;
    }

    //音效开关
    private void ClickSoundBtnHandler(PointerEventData eData)
    {
        // Same pattern as music: SoundSelectImg follows through the SoundEnabledUpdate listener.
        Model<UserModel, UserModelEventType>.Instance.SoundEnabled = !Model<UserModel, UserModelEventType>.Instance.SoundEnabled;
    }

    //保存当前存档
    private void ClickSaveBtnHandler(PointerEventData eData)
    {
        // Saving is allowed only in the Game stage; anywhere else the click is ignored.
        if (Singleton<StageManager>.Instance.CurStageType != StageType.Game)
        {
            return;
        }

        // Opens the save-slot panel in save mode, then closes this panel by reusing
        // CloseClickHandler with no pointer data.
        Singleton<UIManager>.Instance.Open(typeof(UserFilePanel), LayerType.PopPanel, UserFilePanelType.Save);
        CloseClickHandler(null);
    }

    private void DisplaySettingClickHandler(PointerEventData pData)
    {
        // The display and language panels open only outside the Game stage, the mirror image of
        // the save and back-to-main checks.
        if (Singleton<StageManager>.Instance.CurStageType == StageType.Game)
        {
            return;
        }
        Singleton<UIManager>.Instance.Open(typeof(DisplaySettingPanel), LayerType.PopPanel);
    }

    private void ClickLanguageBtnHandler(PointerEventData eData)
    {
        if (Singleton<StageManager>.Instance.CurStageType == StageType.Game)
        {
            return;
        }
        Singleton<UIManager>.Instance.Open(typeof(LanguagePanel), LayerType.PopPanel);
    }

    //打开隐私协议面板
    private void ClickPrivacyPolicyHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Open(typeof(PrivacyPolicyPanel), LayerType.PopPanel);
    }


    /// <summary>
    /// 开启Log面板
    /// </summary>
    /// <param name="eData"></param>
    private void LogClickBtnHandler(PointerEventData eData)
    {
        // A timer id of 0 means no window is running. In that case this click starts a new count
        // at 1 and schedules TimerComplete with a delay of 2. Later clicks only increment the
        // count and do not restart the window. Example: four title taps before TimerComplete fires
        // reach LogClickMax on the fourth tap. If the timer fires after three taps, the count
        // returns to 0 and the next tap starts again at 1.
        if (m_LogTimerId<=0)
        {
            m_LogClickCount = 1;
            m_LogTimerId = Singleton<TimerHeap>.Instance.CallLaterForce(2, TimerComplete);
        }
        else
        {
            m_LogClickCount += 1;
        }

        if (m_LogClickCount>= LogClickMax)
        {
            // Cancels the pending timer before opening, so TimerComplete cannot fire afterwards
            // and reset a fresh count.
            ClearLogTimer();
            m_LogClickCount = 0;
            Singleton<UIManager>.Instance.Open(typeof(LogConsolePanel), LayerType.PopPanel);
        }
    }

    private void DebugClickBtnHandler(PointerEventData eData)
    {
        // Same scheme as LogClickBtnHandler, with its own timer and count, and it needs
        // DebugClickMax taps on the version text within the window.
        if (m_DebugTimerId<=0)
        {
            m_DebugClickCount = 1;
            m_DebugTimerId = Singleton<TimerHeap>.Instance.CallLaterForce(2, DebugTimerComplete);
        }
        else
        {
            m_DebugClickCount += 1;
        }

        if (m_DebugClickCount >= DebugClickMax)
        {
            ClearDebugTimer();
            m_DebugClickCount = 0;
            Singleton<UIManager>.Instance.Open(typeof(DebugLoginPanel), LayerType.PopPanel);
        }
    }

    /// <summary>
    /// Runs when the debug window expires. Zeroing the id lets the next tap start a new window.
    /// </summary>
    private void DebugTimerComplete()
    {
        m_DebugTimerId = 0;
        m_DebugClickCount = 0;
    }


    /// <summary>
    /// Expiry of the log window. Both fields are reset so the next title tap counts from 1.
    /// </summary>
    private void TimerComplete()
    {
        m_LogTimerId = 0;
        m_LogClickCount = 0;
    }

    /// <summary>
    /// Called from the threshold branch and from CloseAnimationDoneHandler. A second call does
    /// nothing because the id is already 0.
    /// </summary>
    private void ClearLogTimer()
    {
        if (m_LogTimerId>0)
        {
            ////倒计时触发时，Id=0已经被清掉了，会触发报错
            Singleton<TimerHeap>.Instance.RemoveTimer(m_LogTimerId);
            m_LogTimerId = 0;
        }
    }


    private void ClearDebugTimer()
    {
        if (m_DebugTimerId>0)
        {
            ////倒计时触发时，Id=0已经被清掉了，会触发报错
            Singleton<TimerHeap>.Instance.RemoveTimer(m_DebugTimerId);
            m_DebugTimerId = 0;
        }
    }


    //回到主页
    private void ClickBackToMainBtnHandler(PointerEventData eData)
    {
        // Going back is offered only during the Game stage, and nothing happens unless the player
        // confirms the yes-or-no alert.
        if (Singleton<StageManager>.Instance.CurStageType != StageType.Game)
        {
            return;
        }

        AlertPanel.Alert(AlertPanelType.YesOrNo, LaMgr.GetLa("SettingPanel_BackToMenuAlert"), TextAnchor.MiddleCenter).AddSureHandler(SureBackToMainMenu);
    }

    private void SureBackToMainMenu(object[] args)
    {
        // On confirmation, control passes to GameLogicManager's BackToLoginPanel; this panel does
        // not close itself here.
        Singleton<GameLogicManager>.Instance.BackToLoginPanel();
    }


    protected override void AddEvent()
    {
        // Both the music and sound updates route to SoundUpdateHandler. RemoveEvent must remove
        // the same two pairs.
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.MusicEnabledUpdate, SoundUpdateHandler);
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.SoundEnabledUpdate, SoundUpdateHandler);

        // Only the two close targets pass the Close_Page sound name to UIEventListener.Get; the
        // other bindings use the overload without it.
        UIEventListener.Get(m_CloseBg, ENUM_EVENT_SOUND.Close_Page.ToString()).onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn.gameObject, ENUM_EVENT_SOUND.Close_Page.ToString()).onClick = CloseClickHandler;
        UIEventListener.Get(m_MusicBtnGo).onClick = ClickMusicBtnHandler;
        UIEventListener.Get(m_SoundBtnGo).onClick = ClickSoundBtnHandler;
        UIEventListener.Get(m_SaveBtn.gameObject).onClick = ClickSaveBtnHandler;
        UIEventListener.Get(m_DisplaySettingBtn.gameObject).onClick = DisplaySettingClickHandler;
        UIEventListener.Get(m_LanguageBtn.gameObject).onClick = ClickLanguageBtnHandler;
        UIEventListener.Get(m_BackToMainBtn.gameObject).onClick = ClickBackToMainBtnHandler;
        UIEventListener.Get(m_PrivacyPolicyBtn.gameObject).onClick = ClickPrivacyPolicyHandler;
        // The title text and the version text double as hidden tap counters for the log console
        // and the debug login panel.
        UIEventListener.Get(m_TitleText.gameObject).onClick = LogClickBtnHandler;
        UIEventListener.Get(m_VerstionText.gameObject).onClick = DebugClickBtnHandler;
    }

    protected override void RemoveEvent()
    {
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.MusicEnabledUpdate, SoundUpdateHandler);
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.SoundEnabledUpdate, SoundUpdateHandler);

        // Each onClick is cleared by assigning null, so this panel's handlers do not stay attached
        // to the widgets after removal.
        UIEventListener.Get(m_CloseBg).onClick = null;
        UIEventListener.Get(m_CloseBtn.gameObject).onClick = null;
        UIEventListener.Get(m_MusicBtnGo).onClick = null;
        UIEventListener.Get(m_SoundBtnGo).onClick = null;
        UIEventListener.Get(m_SaveBtn.gameObject).onClick = null;
        UIEventListener.Get(m_DisplaySettingBtn.gameObject).onClick = null;
        UIEventListener.Get(m_LanguageBtn.gameObject).onClick = null;
        UIEventListener.Get(m_BackToMainBtn.gameObject).onClick = null;
        UIEventListener.Get(m_PrivacyPolicyBtn.gameObject).onClick = null;
        UIEventListener.Get(m_TitleText.gameObject).onClick = null;
        UIEventListener.Get(m_VerstionText.gameObject).onClick = null;

        base.RemoveEvent();
    }


    private void CloseClickHandler(PointerEventData pData)
    {
        // Closes through UIManager using this panel's runtime type.
        Singleton<UIManager>.Instance.Close(this.GetType(), false);
    }

    protected override void CloseAnimationDoneHandler()
    {
        // Resets the log tap state after the close animation so a reopened panel starts a fresh
        // count.
        m_LogClickCount = 0;
        ClearLogTimer();
        base.CloseAnimationDoneHandler();
    }

    public override bool IsPauseTime
    {
        get { return true; }
    }
}
