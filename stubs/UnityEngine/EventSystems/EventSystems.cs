// Stand-in for Unity's EventSystems: UIBehaviour, pointer data and handler interfaces, and the EventSystem's raycasts over UI elements.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Imitates Unity's UI event layer: EventSystem lists the graphics under a point, and the
    /// internal Pointer reads the mouse on each Process call and calls the pointer handler
    /// interfaces on what it hits.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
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
        /// The event system argument is dropped, whereas Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public int index;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            // Disabling the current system leaves current null even if another system is enabled,
            // whereas Unity makes the next enabled EventSystem current.
            if (current == this) current = null;
            base.OnDisable();
        }

        // Active UI graphics under the pointer, topmost (last drawn) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            int index = 0;
            foreach (UI.Graphic g in UI.Graphic.UnderPoint(eventData.position))
            {
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject, index = index++, screenPosition = eventData.position });
            }
        }

        public bool IsPointerOverGameObject()
        {
            // Checks the graphics under the mouse at call time, whereas Unity reports what its
            // input module's last processed pointer entered.
            return UI.Graphic.UnderPoint(Input.mousePosition).Any();
        }
    }
}

namespace UnityEngine
{
    // The EventSystem's pointer handling, driven by the player's mouse: enter/exit, down/up/click, drag, scroll.
    internal static class Pointer
    {
        private static readonly List<GameObject> hovered = new List<GameObject>();
        private static GameObject pressed;
        private static GameObject dragging;
        private static bool dragStarted;
        private static Vector2 pressPosition;
        private static Vector2 lastPosition;
        private static readonly List<GameObject> queuedClicks = new List<GameObject>();

        internal static void Reset()
        {
            hovered.Clear();
            queuedClicks.Clear();
            pressed = dragging = null;
        }

        // The player's "click TEXT": a left click on that element during the next frame.
        internal static void QueueClick(GameObject target) => queuedClicks.Add(target);

        private static T Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                T found = t.GetComponents<T>().FirstOrDefault(h => !(h is Behaviour b) || b.isActiveAndEnabled);
                if (found != null) return found;
            }
            return null;
        }

        private static GameObject HandlerObject<T>(GameObject go) where T : class => (Handler<T>(go) as Component)?.gameObject;

        internal static void Process()
        {
            EventSystems.EventSystem system = EventSystems.EventSystem.current;
            if (system == null || !system.isActiveAndEnabled)
            {
                queuedClicks.Clear();
                return;
            }
            Vector2 position = Input.mousePosition;
            EventSystems.PointerEventData data = new EventSystems.PointerEventData(system) { position = position, delta = position - lastPosition };
            lastPosition = position;

            foreach (GameObject target in queuedClicks.ToList())
            {
                if (target && target.activeInHierarchy) Handler<EventSystems.IPointerClickHandler>(target)?.OnPointerClick(data);
            }
            queuedClicks.Clear();

            List<EventSystems.RaycastResult> hits = new List<EventSystems.RaycastResult>();
            system.RaycastAll(data, hits);
            GameObject top = hits.Count > 0 ? hits[0].gameObject : null;
            List<GameObject> nowHovered = new List<GameObject>();
            for (Transform t = top != null ? top.transform : null; t != null; t = t.parent) nowHovered.Add(t.gameObject);
            data.hovered = nowHovered;
            foreach (GameObject left in hovered.Except(nowHovered).ToList())
            {
                // Exit and enter handlers run even on disabled components, whereas Unity's
                // ExecuteEvents skips Behaviours that are not active and enabled.
                if (left) foreach (EventSystems.IPointerExitHandler h in left.GetComponents<EventSystems.IPointerExitHandler>()) h.OnPointerExit(data);
            }
            foreach (GameObject entered in nowHovered.Except(hovered).ToList())
            {
                foreach (EventSystems.IPointerEnterHandler h in entered.GetComponents<EventSystems.IPointerEnterHandler>()) h.OnPointerEnter(data);
            }
            hovered.Clear();
            hovered.AddRange(nowHovered);

            // Only the left and right buttons are handled, and only the left one drags, whereas
            // Unity's standalone module also handles the middle button and drags with each button.
            for (int button = 0; button < 2; button++)
            {
                data.button = (EventSystems.PointerEventData.InputButton)button;
                if (Input.GetMouseButtonDown(button))
                {
                    pressPosition = position;
                    pressed = HandlerObject<EventSystems.IPointerClickHandler>(top);
                    Handler<EventSystems.IPointerDownHandler>(top)?.OnPointerDown(data);
                    if (button == 0)
                    {
                        dragging = HandlerObject<EventSystems.IDragHandler>(top) ?? HandlerObject<EventSystems.IBeginDragHandler>(top);
                        dragStarted = false;
                    }
                }
                // A drag starts on any movement from the press point, whereas Unity waits until
                // the movement passes the EventSystem's pixel drag threshold.
                if (button == 0 && dragging && Input.GetMouseButton(0) && (position - pressPosition).sqrMagnitude > 0f)
                {
                    data.pressPosition = pressPosition;
                    data.dragging = true;
                    if (!dragStarted)
                    {
                        Handler<EventSystems.IBeginDragHandler>(dragging)?.OnBeginDrag(data);
                        dragStarted = true;
                    }
                    Handler<EventSystems.IDragHandler>(dragging)?.OnDrag(data);
                }
                if (Input.GetMouseButtonUp(button))
                {
                    Handler<EventSystems.IPointerUpHandler>(top)?.OnPointerUp(data);
                    GameObject releasedOn = HandlerObject<EventSystems.IPointerClickHandler>(top);
                    if (pressed && releasedOn == pressed) Handler<EventSystems.IPointerClickHandler>(pressed)?.OnPointerClick(data);
                    pressed = null;
                    if (button == 0 && dragging)
                    {
                        if (dragStarted) Handler<EventSystems.IEndDragHandler>(dragging)?.OnEndDrag(data);
                        dragging = null;
                    }
                }
            }
            if (Input.mouseScrollDelta != Vector2.zero)
            {
                data.scrollDelta = Input.mouseScrollDelta;
                Handler<EventSystems.IScrollHandler>(top)?.OnScroll(data);
            }
        }
    }
}
