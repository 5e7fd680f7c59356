// Stand-in for the Unity engine: UnityEngine.EventSystems (event data, handler interfaces, ExecuteEvents, EventSystem with the host's pointer helpers).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is not kept here, whereas Unity's BaseEventData stores it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only Left exists in this stub; Unity also defines Right and Middle.
        /// </summary>
        public enum InputButton { Left = 0 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    static class ExecuteEvents
    {
        internal delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        // Calls functor on each enabled handler of type T on target; true when there was one.
        internal static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        // The nearest object from root up through its parents that handles T, as Unity routes pointer events.
        internal static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (T handler in t.gameObject.GetComponents<T>())
                    if (!(handler is Behaviour b) || b.isActiveAndEnabled) return t.gameObject;
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            GameObject target = GetEventHandler<T>(root);
            Execute(target, eventData, functor);
            return target;
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour { }
    /// <summary>
    /// Unlike Unity's module, this one reads no input; pointer events reach objects only through
    /// EventSystem's Simulate methods.
    /// </summary>
    public class StandaloneInputModule : BaseInputModule { }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();
        public static EventSystem current { get; set; }
        public bool sendNavigationEvents { get; set; } = true;

        /// <summary>
        /// The newest enabled system becomes current here; in Unity, current stays the first
        /// enabled system in its list unless current is set.
        /// </summary>
        protected override void OnEnable() { s_systems.Add(this); current = this; }
        protected override void OnDisable()
        {
            s_systems.Remove(this);
            if (current == this) current = s_systems.Count > 0 ? s_systems[s_systems.Count - 1] : null;
        }

        internal static void Reset()
        {
            s_systems.Clear();
            current = null;
            s_everCreated = false;
        }

        // Host side: the player delivers the user's pointer actions to a GameObject as Unity's input module would.
        // Once an EventSystem has been made, the UI takes no input while none is enabled.
        static bool Blocked => current == null && s_everCreated;
        static bool s_everCreated;
        protected override void Awake() { s_everCreated = true; }

        public static PointerEventData SimulatePointerDown(GameObject target, Vector2 position)
        {
            var data = new PointerEventData(current) { position = position, pressPosition = position, pointerEnter = target, rawPointerPress = target };
            if (Blocked || target == null) return data;
            ExecuteEvents.ExecuteHierarchy<IPointerEnterHandler>(target, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
            GameObject press = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            data.pointerPress = press ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.eligibleForClick = true;
            return data;
        }

        public static void SimulatePointerUp(PointerEventData data, bool click)
        {
            if (Blocked || data.rawPointerPress == null) return;
            ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(data.rawPointerPress);
            if (click && data.eligibleForClick && clickHandler != null && clickHandler == data.pointerPress)
            {
                data.clickCount = 1;
                ExecuteEvents.Execute<IPointerClickHandler>(clickHandler, data, (h, d) => h.OnPointerClick((PointerEventData)d));
            }
            ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(data.pointerEnter, data, (h, d) => h.OnPointerExit((PointerEventData)d));
        }

        // Pointer down, up and click on target.
        public static void SimulateClick(GameObject target)
        {
            SimulatePointerUp(SimulatePointerDown(target, ScreenPosition(target)), true);
        }

        // Pointer down, begin drag, one drag step of delta, end drag and pointer up (no click).
        public static void SimulateDrag(GameObject target, Vector2 delta)
        {
            Vector2 start = ScreenPosition(target);
            PointerEventData data = SimulatePointerDown(target, start);
            if (Blocked || target == null) return;
            data.eligibleForClick = false;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            data.dragging = true;
            ExecuteEvents.Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
            data.position = start + delta;
            data.delta = delta;
            ExecuteEvents.Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag((PointerEventData)d));
            // On release, Unity's input module sends pointer up, then a drop, then end drag; here
            // end drag comes first and no drop is sent.
            ExecuteEvents.Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag((PointerEventData)d));
            data.dragging = false;
            SimulatePointerUp(data, false);
        }

        public static void SimulateSubmit(GameObject target)
        {
            if (Blocked) return;
            ExecuteEvents.ExecuteHierarchy<ISubmitHandler>(target, new BaseEventData(current), (h, d) => h.OnSubmit(d));
        }

        // The screen point of an object: through its canvas camera when it has one, else its world x and y.
        static Vector2 ScreenPosition(GameObject target)
        {
            if (target == null) return Vector2.zero;
            for (Transform t = target.transform; t != null; t = t.parent)
                if (t.gameObject.FindComponent(typeof(Canvas)) is Canvas canvas && canvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.worldCamera != null)
                    return RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, target.transform.position);
            return target.transform.position;
        }
    }
}
