// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, Event) used by the development menu: controls answer the player's
// clicks, sliders the mouse, and a plain layout gives each control its rect.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    public sealed class Event
    {
        /// <summary>
        /// Never null here and starts as a Repaint event, whereas Unity's Event.current is null
        /// outside GUI event handling.
        /// </summary>
        public static Event current { get; internal set; } = new Event();

        public EventType type { get; set; } = EventType.Repaint;
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public KeyCode keyCode { get; set; }

        public void Use() { type = EventType.Used; }
    }

    public sealed class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(string styleName) { }
        /// <summary>
        /// Copies none of the other style's settings, unlike Unity's copy constructor, which takes
        /// them all.
        /// </summary>
        public GUIStyle(GUIStyle other) { }
        /// <summary>
        /// CalcSize ignores fontSize and wordWrap, whereas Unity's measurement depends on both.
        /// </summary>
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }

        // About 7 by 16 pixels a character, one line a text line, with padding.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content?.text ?? "").Split('\n');
            int widest = 0;
            foreach (string line in lines) widest = Mathf.Max(widest, line.Length);
            return new Vector2(widest * 7f + 8f, lines.Length * 16f + 6f);
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle("box");
        public GUIStyle label { get; set; } = new GUIStyle("label");
        public GUIStyle button { get; set; } = new GUIStyle("button");
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    // What the player's input makes the controls return: the label clicked this frame; and what was shown, where.
    internal static class IMGUIInput
    {
        internal struct Shown
        {
            public string text;
            public Rect screenRect;
        }

        internal static string clickedLabel;
        internal static readonly List<Shown> shown = new List<Shown>();

        /// <summary>
        /// A control counts as clicked when its text equals clickedLabel, whatever the mouse does,
        /// unlike Unity, which reacts to a press and release inside the rect; the match clears
        /// clickedLabel, so only the first control with that text in a frame returns true.
        /// </summary>
        internal static bool Clicked(string label, Rect rect)
        {
            Show(label, rect);
            if (label == null || label != clickedLabel) return false;
            clickedLabel = null;
            return true;
        }

        internal static void Show(string text, Rect rect)
        {
            if (text != null) shown.Add(new Shown { text = text, screenRect = new Rect(rect.position + IMGUILayout.areaOffset, rect.size) });
        }
    }

    // A plain layout: controls as high as their lines of text and as wide as their text or their Width option, down a
    // vertical group or along a horizontal one. An area shifts the mouse into its own coordinates, as Unity's GUI clips do.
    internal static class IMGUILayout
    {
        private sealed class Group
        {
            public Vector2 origin, size;
            public bool horizontal;
            public float minWidth;
            public Vector2 area;
        }

        private const float LineHeight = 20f, Spacing = 2f;
        private static readonly Stack<Group> groups = new Stack<Group>();
        internal static Rect lastRect = new Rect(0f, 0f, 1f, 1f);
        internal static Vector2 areaOffset;

        internal static Rect Control(string text, GUILayoutOption[] options, float naturalWidth = -1f)
        {
            Vector2 size = GUI.skin.label.CalcSize(new GUIContent(text));
            float width = naturalWidth >= 0f ? naturalWidth : size.x;
            foreach (GUILayoutOption option in options ?? new GUILayoutOption[0])
            {
                // Only Width and MaxWidth affect a control here; Height and MinWidth are ignored
                // for controls, unlike Unity's layout.
                if (option.kind == "Width") width = option.value;
                else if (option.kind == "MaxWidth") width = Mathf.Min(width, option.value);
            }
            return Allocate(new Vector2(width, Mathf.Max(LineHeight, text == null ? 0f : size.y)));
        }

        private static Rect Allocate(Vector2 size)
        {
            if (groups.Count == 0) return lastRect = new Rect(Vector2.zero, size);
            Group group = groups.Peek();
            Rect rect = new Rect(group.origin + (group.horizontal ? new Vector2(group.size.x, 0f) : new Vector2(0f, group.size.y)), size);
            if (group.horizontal) group.size = new Vector2(group.size.x + size.x + Spacing, Mathf.Max(group.size.y, size.y));
            else group.size = new Vector2(Mathf.Max(group.size.x, size.x), group.size.y + size.y + Spacing);
            return lastRect = rect;
        }

        internal static void Begin(bool horizontal, GUILayoutOption[] options)
        {
            Vector2 origin = Vector2.zero;
            if (groups.Count > 0)
            {
                Group parent = groups.Peek();
                origin = parent.origin + (parent.horizontal ? new Vector2(parent.size.x, 0f) : new Vector2(0f, parent.size.y));
            }
            float minWidth = 0f;
            foreach (GUILayoutOption option in options ?? new GUILayoutOption[0]) if (option.kind == "MinWidth") minWidth = option.value;
            groups.Push(new Group { origin = origin, horizontal = horizontal, minWidth = minWidth });
        }

        internal static void End()
        {
            Group group = groups.Pop();
            Vector2 size = new Vector2(Mathf.Max(group.size.x - (group.horizontal ? Spacing : 0f), group.minWidth), group.size.y - (group.horizontal ? 0f : Spacing));
            if (groups.Count == 0) lastRect = new Rect(group.origin, size);
            else Allocate(size);
        }

        internal static void BeginArea(Rect rect)
        {
            groups.Push(new Group { area = rect.position });
            areaOffset += rect.position;
            Event.current.mousePosition -= rect.position;
        }

        internal static void EndArea()
        {
            Group area = groups.Pop();
            areaOffset -= area.area;
            Event.current.mousePosition += area.area;
        }

        internal static void Reset()
        {
            groups.Clear();
            areaOffset = Vector2.zero;
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        public static void Label(Rect position, string text) => IMGUIInput.Show(text, position);
        /// <summary>
        /// These overloads ignore the style, unlike Unity, which draws and measures by it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Label(position, content?.text);
        public static void Label(Rect position, GUIContent content, string style) => Label(position, content?.text);
        public static void Label(Rect position, string text, string style) => Label(position, text);
        public static bool Button(Rect position, string text) => IMGUIInput.Clicked(text, position);
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption("MinWidth", minWidth);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption("MaxWidth", maxWidth);

        public static void Label(string text, params GUILayoutOption[] options) => IMGUIInput.Show(text, IMGUILayout.Control(text, options));
        public static bool Button(string text, params GUILayoutOption[] options) => IMGUIInput.Clicked(text, IMGUILayout.Control(text, options));
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => IMGUIInput.Clicked(text, IMGUILayout.Control(text, options)) ? !value : value;
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => Toggle(value, text, options);
        public static bool Toggle(bool value, string text, string style, params GUILayoutOption[] options) => Toggle(value, text, options);

        // A press or a drag of the left button on the slider moves it under the mouse.
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            Rect rect = IMGUILayout.Control(null, options, 100f);
            Event e = Event.current;
            if ((e.type == EventType.MouseDown || e.type == EventType.MouseDrag) && e.button == 0 && rect.Contains(e.mousePosition))
            {
                value = Mathf.Lerp(leftValue, rightValue, (e.mousePosition.x - rect.x) / rect.width);
                e.Use();
            }
            IMGUIInput.Show(string.Format(System.Globalization.CultureInfo.InvariantCulture, "slider {0:0.##} ({1:0.##}-{2:0.##})", value, leftValue, rightValue), rect);
            return value;
        }

        /// <summary>
        /// xCount is ignored, so every cell goes in one horizontal row, whereas Unity wraps the
        /// cells into rows of xCount.
        /// </summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            BeginHorizontal();
            for (int i = 0; i < texts.Length; i++) if (IMGUIInput.Clicked(texts[i], IMGUILayout.Control(texts[i], null))) selected = i;
            EndHorizontal();
            return selected;
        }

        public static void BeginArea(Rect screenRect) => IMGUILayout.BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, GUIStyle style) => IMGUILayout.BeginArea(screenRect);
        public static void EndArea() => IMGUILayout.EndArea();
        public static void BeginHorizontal(params GUILayoutOption[] options) => IMGUILayout.Begin(true, options);
        public static void EndHorizontal() => IMGUILayout.End();
        public static void BeginVertical(params GUILayoutOption[] options) => IMGUILayout.Begin(false, options);
        public static void BeginVertical(string style, params GUILayoutOption[] options) => IMGUILayout.Begin(false, options);
        public static void EndVertical() => IMGUILayout.End();
        /// <summary>
        /// Nothing scrolls or clips here, and the given position comes back unchanged, whereas
        /// Unity changes it on drags and scroll-wheel input.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            IMGUILayout.Begin(false, options);
            return scrollPosition;
        }

        public static void EndScrollView() => IMGUILayout.End();
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() => IMGUILayout.lastRect;
    }
}
