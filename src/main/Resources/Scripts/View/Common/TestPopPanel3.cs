/*
 * Popup panel that closes itself when its Masker image is clicked; the click handler is attached
 * in AddEvent and cleared in RemoveEvent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TestPopPanel3 : Panel
{
    private RawImage Masker;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        Masker = opLogicBase.GetGameObject("Masker").GetComponent<RawImage>();
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(Masker.gameObject, "Click_MapDown").onClick = ClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        UIEventListener.Get(Masker.gameObject, "Click_MapDown").onClick = null;
    }

    /// <summary>
    /// Closing goes through UIManager by this panel's type.
    /// </summary>
    private void ClickHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(typeof(TestPopPanel3));
    }

}
