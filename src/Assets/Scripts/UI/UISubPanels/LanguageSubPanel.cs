/*
 * One entry in a language list. Open takes the language setting and a selection callback, and Show
 * resets the entry to unselected. A click reports the entry to the callback only while it is not
 * selected; this class never sets IsSelect to true itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Language;

public class LanguageSubPanel : SubPanel
{
    private Text m_NameText;
    private RawImage m_SelectImg;
    private LanguageSettingLO m_Lo;
    private Action<LanguageSubPanel> m_SelectHandler;
    private bool m_IsSelect;
    
    protected override void Init()
    {
        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_SelectImg = opLogicBase.GetComponent<RawImage>("SelectImg");
    }
    
    public override void Open(params object[] arg)
    {
        // arg[0] must be a LanguageSettingLO and arg[1] an Action<LanguageSubPanel>; anything else
        // makes the cast throw.
        m_Lo = (LanguageSettingLO)arg[0];
        m_SelectHandler = (Action<LanguageSubPanel>)arg[1];
        base.Open(arg);
    }

    public override void Show()
    {
        m_NameText.text = m_Lo.Name;
        IsSelect = false;
        base.Show();
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_DisplayObject, "Click_MapDown").onClick = OnClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_DisplayObject, "Click_MapDown").onClick = null;
    }

    private void OnClickHandler(PointerEventData pData)
    {
        // Clicking an entry that is already selected does nothing.
        if (!IsSelect && m_SelectHandler != null)
        {
            m_SelectHandler(this);
        }
    }

    public bool IsSelect
    {
        get{ return m_IsSelect;}
        set
        {
            m_IsSelect = value;
            // The selection image is optional; the flag is stored either way.
            if (m_SelectImg != null)
            {
                m_SelectImg.gameObject.SetActive(m_IsSelect);
            }
        }
    }

    public LanguageType LanguageType
    {
        get{ return m_Lo.LanguageType;}
    }
}
