/*
 * Routes pointer events on a UI object to optional per-button delegates, with left and right
 * handled separately. Every event is ignored while CameraManager reports UI clicks as locked. Get
 * returns the object's existing listener or adds one, and overwrites its click sound each time. A
 * left press plays that sound only when an onClick handler is set, so the sound comes on pointer
 * down rather than on the click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEventListener :MonoBehaviour ,IPointerClickHandler,IPointerDownHandler,IPointerEnterHandler,IPointerExitHandler,IPointerUpHandler
{
    public delegate void VoidDelegate (PointerEventData eventData);
	public VoidDelegate onClick;
	public VoidDelegate onRightClick;
	public VoidDelegate onDown;
	public VoidDelegate onRightDown;
	public VoidDelegate onEnter;
	public VoidDelegate onExit;
	public VoidDelegate onUp;
	public VoidDelegate onRightUp;
    public string Sound;
    /// <summary>
    /// Calling Get again on the same object reuses the component and its delegates. Sound is still
    /// reset to the given value, or to the default when the argument is omitted.
    /// </summary>
    public static UIEventListener Get(GameObject go,string sound = "Click_MapDown")
	{
        UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
            listener = go.AddComponent<UIEventListener>();
        listener.Sound = sound;
		return listener;
	}
 
    public void OnPointerClick(PointerEventData eventData)
    {
        // A click that ends a drag is dropped.
        if (!eventData.dragging&&!Singleton<CameraManager>.Instance.IsLockUiClick())
        {
            // Middle-button events reach no delegate in any of the handlers.
            switch (eventData.button)
            {
                 case PointerEventData.InputButton.Left:
                      if (onClick != null) onClick(eventData);
                      break;
                 case PointerEventData.InputButton.Right:
                      if (onRightClick != null) onRightClick(eventData);
                      break;
             }
        }

    }
 
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!Singleton<CameraManager>.Instance.IsLockUiClick())
        {
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    if (onDown != null) onDown(eventData);
                    // An empty Sound turns the press sound off.
                    if (onClick != null
                        && !string.IsNullOrEmpty(Sound))
                    {
                        Singleton<AudioManager>.Instance.PlaySound(Sound);
                    }
                    break;
                case PointerEventData.InputButton.Right:
                    if (onRightDown != null) onRightDown(eventData);
                    break;
            }
        }
    }
 
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Enter and exit are suppressed while locked too, so an exit that happens during a lock is
        // never delivered.
        if (onEnter != null
            && !Singleton<CameraManager>.Instance.IsLockUiClick())
        {
            onEnter(eventData);
        }
    }
 
    public void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null
            && !Singleton<CameraManager>.Instance.IsLockUiClick())
        {
            onExit(eventData);
        }
    }
 
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!Singleton<CameraManager>.Instance.IsLockUiClick())
        {
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    if (onUp != null) onUp(eventData);
                    break;
                case PointerEventData.InputButton.Right:
                    if (onRightUp != null) onRightUp(eventData);
                    break;
            }
        }
    }

    public void SetEventNil()
    {
        // Only onClick is cleared; all other delegates stay attached.
        onClick = null;
    }
    /// <summary>
    /// Runs the routine on this component, so it stops when this GameObject is deactivated or
    /// destroyed.
    /// </summary>
    public void Coroutine(System.Collections.IEnumerator routine)
    {
        StartCoroutine(routine);
    }
}
