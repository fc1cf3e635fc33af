/*
 * Shows a tooltip while the attached UI object is hovered (PC) or pressed (other platforms), and
 * hides it on exit or release. The text comes from Tooltip as-is, from Tooltip run through
 * LaMgr.GetLa, or from DynamicDescFunc applied to Args, depending on Type.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipBinder : MonoBehaviour
{
    public TooltipType Type;
    public string Tooltip = null;
    public object[] Args = null;
    public Func<object[],string> DynamicDescFunc = null;

    private void Start()
    {
        // The platform is read once in Start, so the chosen pair of listeners stays fixed for the
        // component's lifetime.
        if (Model<UserModel, UserModelEventType>.Instance.AppPlatformType == AppPlatformType.PC)
        {
            UIEventListener.Get(gameObject, "Click_MapDown").onEnter = KeyDownHandler;
            UIEventListener.Get(gameObject, "Click_MapDown").onExit = KeyUpHandler;
        }
        else
        {
            UIEventListener.Get(gameObject, "Click_MapDown").onDown = KeyDownHandler;
            UIEventListener.Get(gameObject, "Click_MapDown").onUp = KeyUpHandler;
        }
    }

    private void KeyDownHandler(PointerEventData pData)
    {
        switch (Type)
        {
            case TooltipType.Text:
                Singleton<TooltipMgr>.Instance.Show(Tooltip);
                break;
            case TooltipType.Language:
                Singleton<TooltipMgr>.Instance.Show(LaMgr.GetLa(Tooltip));
                break;
            case TooltipType.Dynamic:
                // With no function set, a Dynamic tooltip shows nothing; Type values not listed
                // here also show nothing.
                if (null != DynamicDescFunc)
                {
                    Singleton<TooltipMgr>.Instance.Show(DynamicDescFunc(Args));
                }
                    
                break;
        }
    }

    private void KeyUpHandler(PointerEventData pData)
    {
        Singleton<TooltipMgr>.Instance.Hide();
    }
}
