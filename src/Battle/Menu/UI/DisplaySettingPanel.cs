/*
 * Panel that steps the screen resolution through the ResolutionConfigLO entries and toggles full
 * screen, writing both to UIManager. Init caches the widgets and builds the entry list sorted by
 * id. Open finds the current resolution's position in that list, and the prev/next buttons move
 * from there with wrap-around. Each change applies the size, rescales the canvas and redraws.
 * Refresh reads the size and full-screen flag back from UIManager, so the text always matches what
 * UIManager holds.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 显示设置（PC）：切换分辨率与全屏，改动即生效并保存
/// </summary>
public class DisplaySettingPanel : Panel
{
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private GameObject m_PrevBtn;
    private GameObject m_NextBtn;
    private Text m_ResolutionText;
    private GameObject m_FullScreenBtnGo;
    private GameObject m_FullScreenSelectImg;

    private List<ResolutionConfigLO> m_Resolutions = new List<ResolutionConfigLO>();
    private int m_Index;

    public override void Init(Type uiType)
    {
        base.Init(uiType);
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_PrevBtn = opLogicBase.GetGameObject("ResolutionPrevBtn");
        m_NextBtn = opLogicBase.GetGameObject("ResolutionNextBtn");
        m_ResolutionText = opLogicBase.GetComponent<Text>("ResolutionText");
        m_FullScreenBtnGo = opLogicBase.GetGameObject("FullScreenInfo");
        m_FullScreenSelectImg = opLogicBase.GetGameObject("FullScreenSelectImg");

        m_Resolutions.AddRange(ResolutionConfigLO.Dictionary.Values);
        // The id order is the order in which prev/next step through the resolutions.
        m_Resolutions.Sort((a, b) => a.id.CompareTo(b.id));
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // 当前分辨率在列表中的位置
        Vector2 size = Singleton<UIManager>.Instance.ResolutionSize;
        // FindIndex gives -1 when the current size matches no entry, and Max clamps this to 0. For
        // example, with 1366x768 missing from the list the index becomes 0, and Next then moves to
        // the second entry.
        m_Index = Mathf.Max(0, m_Resolutions.FindIndex(lo => lo.Width == (int)size.x && lo.Height == (int)size.y));
        Refresh();
    }

    private void Refresh()
    {
        Vector2 size = Singleton<UIManager>.Instance.ResolutionSize;
        // The values come from UIManager rather than from m_Resolutions[m_Index].
        m_ResolutionText.text = (int)size.x + " x " + (int)size.y;
        m_FullScreenSelectImg.SetActive(Singleton<UIManager>.Instance.IsFullScreen);
    }

    private void ChangeResolution(int offset)
    {
        // The guard prevents a modulo by zero when no resolutions are configured.
        if (m_Resolutions.Count <= 0)
        {
            return;
        }
        // Adding Count before the modulo keeps the result non-negative for offset -1. With 4
        // entries and index 0, (0 - 1 + 4) % 4 = 3, which wraps to the last entry.
        m_Index = (m_Index + offset + m_Resolutions.Count) % m_Resolutions.Count;
        ResolutionConfigLO lo = m_Resolutions[m_Index];
        Singleton<UIManager>.Instance.ResolutionSize = new Vector2(lo.Width, lo.Height);
        // The canvas scale is fixed only after the new size is stored, so it uses that size.
        Singleton<UIManager>.Instance.FixCanvasScale();
        Refresh();
    }

    private void PrevClickHandler(PointerEventData pData)
    {
        ChangeResolution(-1);
    }

    private void NextClickHandler(PointerEventData pData)
    {
        ChangeResolution(1);
    }

    private void FullScreenClickHandler(PointerEventData pData)
    {
        // Full screen is toggled from UIManager's current state, not from any local flag.
        Singleton<UIManager>.Instance.IsFullScreen = !Singleton<UIManager>.Instance.IsFullScreen;
        Refresh();
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_PrevBtn).onClick = PrevClickHandler;
        UIEventListener.Get(m_NextBtn).onClick = NextClickHandler;
        UIEventListener.Get(m_FullScreenBtnGo).onClick = FullScreenClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBg).onClick = null;
        UIEventListener.Get(m_CloseBtn).onClick = null;
        UIEventListener.Get(m_PrevBtn).onClick = null;
        UIEventListener.Get(m_NextBtn).onClick = null;
        UIEventListener.Get(m_FullScreenBtnGo).onClick = null;
        // The listeners are cleared before the base class does its own removal.
        base.RemoveEvent();
    }

    private void CloseClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    public override bool IsPauseTime { get { return true; } }
}
