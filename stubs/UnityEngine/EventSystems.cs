// Stand-in for UnityEngine.EventSystems and UnityEngine.Events: pointer handlers, PointerEventData, EventSystem (Click delivers down/up/click, bubbling to parents; Press and Release split it), UnityEvent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public abstract class UnityEventBase { }
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void RemoveAllListeners() => m_Calls.Clear();
        /// <summary>
        /// Always 0 in this stub, which has no listeners set up in the Inspector; Unity returns the
        /// count of those persistent listeners.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke(T0 a) { foreach (var c in m_Calls.ToArray()) c(a); }
    }
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> m_Calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => m_Calls.Remove(call);
        public void RemoveAllListeners() => m_Calls.Clear();
        public void Invoke(T0 a, T1 b) { foreach (var c in m_Calls.ToArray()) c(a, b); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        protected EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public bool used { get; private set; }
        public void Use() => used = true;
        public GameObject selectedObject { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance, index;
        public int depth, sortingLayer, sortingOrder;
        public Vector3 worldPosition, worldNormal;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button;
        public Vector2 position, pressPosition, delta, scrollDelta;
        public int pointerId, clickCount;
        public float clickTime;
        public bool dragging, eligibleForClick, useDragThreshold = true;
        public GameObject pointerEnter, pointerPress, rawPointerPress, pointerDrag, lastPress;
        public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public static class ExecuteEvents
    {
        // the nearest object from go up to the root with a handler of T that is active and enabled
        public static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }
        static IEnumerable<T> Handlers<T>(GameObject go) => go.m_Components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
        public static bool Execute<T>(GameObject target, BaseEventData data, Action<T, BaseEventData> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var hs = Handlers<T>(target).ToArray();
            foreach (var h in hs) try { functor(h, data); } catch (Exception e) { Debug.LogException(e); } // as Unity: a handler's exception is logged
            return hs.Length > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData data, Action<T, BaseEventData> functor) where T : IEventSystemHandler
        {
            var target = GetEventHandler<T>(root);
            Execute(target, data, functor);
            return target;
        }
        public static readonly Action<IPointerClickHandler, BaseEventData> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly Action<IPointerDownHandler, BaseEventData> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly Action<IPointerUpHandler, BaseEventData> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly Action<IPointerEnterHandler, BaseEventData> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly Action<IPointerExitHandler, BaseEventData> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
    }

    public class BaseRaycaster : UIBehaviour { }

    /// <summary>
    /// Unlike Unity's EventSystem, no Update drives an input module each frame here, so pointer
    /// events reach handlers only through Click, Press and Release below.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        static GameObject s_Over;
        static int s_OverFrame = -1;
        public static EventSystem current { get => Alive(s_Current) ? s_Current : null; set => s_Current = value; }
        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject;
        public int pixelDragThreshold = 10;
        public bool sendNavigationEvents = true;
        void OnEnable() { if (current == null) current = this; }
        /// <summary>
        /// Disabling the current system leaves current null even if another EventSystem is still
        /// enabled, where Unity falls back to the next enabled one.
        /// </summary>
        void OnDisable() { if (s_Current == this) s_Current = null; }
        /// <summary>
        /// Only stores the object: Unity also sends deselect to the previous selection and select
        /// to the new one, which this stub does not do.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) => currentSelectedGameObject = go;
        bool Over => s_OverFrame == Time.frameCount && Alive(s_Over);
        // with no renderer the pointer is over the UI exactly in the frame a Click was delivered to a UI object
        public bool IsPointerOverGameObject() => Over;
        public bool IsPointerOverGameObject(int pointerId) => Over;
        /// <summary>
        /// At most one result here, the object a Click, Press or Release reached this frame,
        /// whatever the position; Unity casts through all active raycasters and sorts the hits.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (Over) raycastResults.Add(new RaycastResult { gameObject = s_Over, screenPosition = eventData.position });
        }

        // stand-in only: a left click on go, as Unity's input module delivers it: enter, down, up, click, each to the nearest handler up the parents
        public static void Click(GameObject go) { Press(go); Release(go); }

        static PointerEventData s_Pressed;
        // stand-in only: the left button goes down on go (enter, down) and stays down until Release
        public static void Press(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            s_Over = go; s_OverFrame = Time.frameCount;
            var pos = (Vector2)Input.mousePosition;
            var cam = go.GetComponentInParent<Canvas>()?.worldCamera;
            if (go.transform is RectTransform && cam != null) pos = cam.WorldToScreenPoint(go.transform.position);
            var rr = new RaycastResult { gameObject = go, screenPosition = pos };
            var d = new PointerEventData(current) { button = PointerEventData.InputButton.Left, position = pos, pressPosition = pos, pointerCurrentRaycast = rr, pointerPressRaycast = rr, clickCount = 1, clickTime = Time.unscaledTime, eligibleForClick = true };
            d.pointerEnter = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerEnterHandler) ?? go;
            var press = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
            d.pointerPress = press ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go); d.rawPointerPress = go;
            s_Pressed = d;
        }

        // stand-in only: the left button comes up over go: up to the pressed handler, click if go's click handler is the pressed one, exit
        public static void Release(GameObject go)
        {
            var d = s_Pressed;
            s_Pressed = null;
            if (d == null || go == null) return;
            s_Over = go; s_OverFrame = Time.frameCount;
            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (clickTarget != null && (d.pointerPress == clickTarget)) ExecuteEvents.Execute(clickTarget, d, ExecuteEvents.pointerClickHandler);
            // Exit goes out as soon as the button comes up; in Unity it is sent only when the
            // pointer moves off the object.
            ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerExitHandler);
        }
    }
}
