// Stand-in for Unity's uGUI: graphics, selectables and layout components hold their values; a UI element's screen rect comes from its RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>
        /// Empty in this stub, unlike uGUI, where this marks the graphic so its mesh is rebuilt
        /// before the canvas is next drawn.
        /// </summary>
        public virtual void SetVerticesDirty() { }
        public virtual void SetAllDirty() { }

        // The screen rect of a UI element, from its RectTransform's world corners (a screen-space canvas maps world to pixels).
        internal Rect ScreenRect()
        {
            RectTransform rt = rectTransform;
            if (rt == null) return new Rect(transform.position, Vector2.zero);
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return Rect.MinMaxRect(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
        }

        internal static IEnumerable<Graphic> UnderPoint(Vector2 screenPoint)
        {
            return Object.FindObjectsOfType<Graphic>()
                .Where(g => g.raycastTarget && g.ScreenRect().Contains(screenPoint) && !Hidden(g))
                .Reverse();
        }

        private static bool Hidden(Graphic g)
        {
            foreach (CanvasGroup group in g.GetComponentsInParent<CanvasGroup>())
            {
                if (!group.blocksRaycasts) return true;
            }
            return false;
        }
    }

    public abstract class MaskableGraphic : Graphic { }


    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private Type m_Type;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public Type type { get => m_Type; set => m_Type = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        /// <summary>
        /// Does nothing in this stub, unlike uGUI, where it makes this object the EventSystem's
        /// selected object.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Checks only this component's interactable flag, unlike uGUI, whose check also needs
            // every parent CanvasGroup to allow interaction.
            if (IsActive() && interactable) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                // Unlike uGUI, a change here does not fade the check graphic in or out, and no
                // ToggleGroup is told of it.
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public void SetIsOnWithoutNotify(bool value) { m_IsOn = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && interactable) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, false); } }

        public virtual float value
        {
            get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
            if (wholeNumbers) newValue = Mathf.Round(newValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Only held here: unlike uGUI, nothing derives it from referenceResolution and the screen
        /// size or applies it to the Canvas.
        /// </summary>
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(1920f, 1080f);
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        // The layout pass before drawing: each grid puts its active children in cells of cellSize, a row at a
        // time from its top left, and sizes them to the cell.
        internal static void ArrangeAll()
        {
            foreach (GridLayoutGroup grid in Object.FindObjectsOfType<GridLayoutGroup>().Where(g => g.isActiveAndEnabled)) grid.Arrange();
        }

        /// <summary>
        /// Unlike uGUI's grid, there is no padding, start corner, start axis or child alignment, so
        /// cells always fill rows from the top left of the rect.
        /// </summary>
        private void Arrange()
        {
            Rect area = ((RectTransform)transform).rect;
            List<RectTransform> cells = transform.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToList();
            int columns = constraint == Constraint.FixedColumnCount ? constraintCount
                : constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(cells.Count / (float)constraintCount)
                : Mathf.Max(1, Mathf.FloorToInt((area.width + spacing.x) / (cellSize.x + spacing.x)));
            for (int i = 0; i < cells.Count; i++)
            {
                int column = i % Mathf.Max(1, columns), row = i / Mathf.Max(1, columns);
                cells[i].sizeDelta = cellSize;
                cells[i].anchoredPosition = new Vector2(area.xMin + column * (cellSize.x + spacing.x) + cellSize.x * cells[i].pivot.x,
                    area.yMax - row * (cellSize.y + spacing.y) - cellSize.y * (1f - cells[i].pivot.y));
            }
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty in this stub, unlike uGUI, which recomputes the layout under the root at once;
        /// here grids are placed only by ArrangeAll.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color color;
        public Vector2 uv0;
        public Vector2 uv1;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();

        public int currentVertCount => vertices.Count;
        public void AddVert(UIVertex v) => vertices.Add(v);
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }
        public void Clear() => vertices.Clear();
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }
}
