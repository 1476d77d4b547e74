// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, Event) used by the development menu: controls answer the player's clicks.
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
        public GUIStyle(GUIStyle other) { }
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
        internal GUILayoutOption() { }
    }

    // What the player's input makes the controls return: the label clicked this frame.
    internal static class IMGUIInput
    {
        internal static string clickedLabel;
        internal static readonly List<string> shownLabels = new List<string>();

        internal static bool Clicked(string label)
        {
            if (label != null) shownLabels.Add(label);
            if (label == null || label != clickedLabel) return false;
            clickedLabel = null;
            return true;
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        public static void Label(Rect position, string text) => IMGUIInput.shownLabels.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Label(position, content?.text);
        public static void Label(Rect position, GUIContent content, string style) => Label(position, content?.text);
        public static void Label(Rect position, string text, string style) => Label(position, text);
        public static bool Button(Rect position, string text) => IMGUIInput.Clicked(text);
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();

        public static void Label(string text, params GUILayoutOption[] options) => IMGUIInput.shownLabels.Add(text);
        public static bool Button(string text, params GUILayoutOption[] options) => IMGUIInput.Clicked(text);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => IMGUIInput.Clicked(text) ? !value : value;
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => Toggle(value, text, options);
        public static bool Toggle(bool value, string text, string style, params GUILayoutOption[] options) => Toggle(value, text, options);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++) if (IMGUIInput.Clicked(texts[i])) selected = i;
            return selected;
        }

        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() => new Rect(0f, 0f, 1f, 1f);
    }
}
