// Stand-in for the Unity engine: immediate-mode GUI, Gizmos and text layout; nothing is drawn: an OnGUI pass
// lists its controls by path for the host, and a click or typing the host hands in reaches its control on the next pass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class RectOffset
    {
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// This copies name, alignment, font size, fixed sizes, stretchWidth and margin only;
        /// onNormal, onHover and onActive start fresh, while Unity's copy takes over every setting
        /// of the style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; alignment = other.alignment; fontSize = other.fontSize; fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight; stretchWidth = other.stretchWidth; margin = other.margin;
        }
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; }
        public RectOffset margin { get; set; } = new RectOffset(0, 0, 0, 0);
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public Vector2 CalcSize(GUIContent content)
        {
            var settings = new TextGenerationSettings { fontSize = fontSize };
            var generator = new TextGenerator();
            return new Vector2(generator.GetPreferredWidth(content.text, settings), generator.GetPreferredHeight(content.text, settings));
        }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle s in new[] { button, label, textField })
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
    }

    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) => Internal.IMGUI.Button(text);
        public static void Label(Rect position, string text, GUIStyle style) { Internal.IMGUI.Label(text); }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        static readonly GUILayoutOption s_option = new GUILayoutOption();
        /// <summary>
        /// Every layout option is this one empty object and its value is dropped, so widths and
        /// heights never size a control as they do in Unity.
        /// </summary>
        public static GUILayoutOption Width(float width) => s_option;
        public static GUILayoutOption Height(float height) => s_option;
        public static GUILayoutOption MinWidth(float minWidth) => s_option;
        public static GUILayoutOption ExpandWidth(bool expand) => s_option;
        /// <summary>
        /// Layout groups, scroll views and spacing do nothing here: no rects are computed, and
        /// controls are only listed in call order.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { Internal.IMGUI.Label(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Internal.IMGUI.Label(text); }
        public static bool Button(string text, params GUILayoutOption[] options) => Internal.IMGUI.Button(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => Internal.IMGUI.Button(text);
        /// <summary>
        /// Text typed by the host replaces the whole value in one pass, not keystroke by keystroke
        /// at a caret as in Unity.
        /// </summary>
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => Internal.IMGUI.TextField(text);
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) => Internal.IMGUI.SelectionGrid(selected, texts);
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            Internal.IMGUI.Window(id, func, text);
            // The rect comes back unchanged; Unity returns it after layout and any window
            // dragging.
            return screenRect;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public int fontSize;
        public float lineSpacing;
        public Vector2 generationExtents;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public float scaleFactor;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
    }

    // A fixed-pitch layout: an ASCII character is half the font size wide, any other a full size;
    // lines break at '\n' and, when wrapping, at the width of the extents.
    public sealed class TextGenerator
    {
        readonly List<UICharInfo> m_chars = new List<UICharInfo>();
        readonly List<UILineInfo> m_lines = new List<UILineInfo>();

        public IList<UICharInfo> characters => m_chars;
        public IList<UILineInfo> lines => m_lines;
        public UICharInfo[] GetCharactersArray() => m_chars.ToArray();

        internal static float CharWidth(char c, int fontSize) => c < 128 ? fontSize * 0.5f : fontSize;

        /// <summary>
        /// The font and scaleFactor in settings play no part here, whereas Unity measures with the
        /// font's glyphs at the scaled size.
        /// </summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_chars.Clear();
            m_lines.Clear();
            int size = settings.fontSize > 0 ? settings.fontSize : 14;
            int lineHeight = (int)Math.Ceiling(size * (settings.lineSpacing > 0 ? settings.lineSpacing : 1f));
            float maxWidth = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0 ? settings.generationExtents.x : float.MaxValue;
            float x = 0;
            m_lines.Add(new UILineInfo { startCharIdx = 0, height = lineHeight });
            str = str ?? "";
            for (int i = 0; i < str.Length; i++)
            {
                float w = str[i] == '\n' ? 0 : CharWidth(str[i], size);
                if (x > 0 && x + w > maxWidth) NewLine(i, lineHeight, ref x);
                m_chars.Add(new UICharInfo { cursorPos = new Vector2(x, -(m_lines.Count - 1) * lineHeight) });
                x += w;
                if (str[i] == '\n') NewLine(i + 1, lineHeight, ref x);
            }
            return true;
        }

        void NewLine(int start, int lineHeight, ref float x)
        {
            m_lines.Add(new UILineInfo { startCharIdx = start, height = lineHeight });
            x = 0;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int size = settings.fontSize > 0 ? settings.fontSize : 14;
            float best = 0, x = 0;
            foreach (char c in str ?? "")
            {
                if (c == '\n') { x = 0; continue; }
                x += CharWidth(c, size);
                best = Math.Max(best, x);
            }
            return best;
        }
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            Populate(str, settings);
            return m_lines.Count * m_lines[0].height;
        }
    }
}

namespace UnityEngine.Internal
{
    // The host's side of the immediate-mode GUI. Each frame's OnGUI pass lists the controls it draws
    // by path ("GUI/<window title>/<text>"; a text field is named by the button and label before it);
    // a click or typing the host hands in goes to the control of that path in the next pass.
    public static class IMGUI
    {
        static List<KeyValuePair<string, string>> s_drawn = new List<KeyValuePair<string, string>>(), s_drawing;
        static string s_prefix = "GUI/", s_lastButton = "", s_lastLabel = "", s_click, s_typePath, s_typeText;

        // What the last pass drew, one line a control: its path and what it shows.
        public static IEnumerable<string> Lines { get { foreach (var c in s_drawn) yield return c.Value; } }
        public static bool Has(string path) => s_drawn.Exists(c => c.Key == path);

        public static void Click(string path)
        {
            if (!Has(path)) throw new Exception("no control at " + path);
            s_click = path;
        }

        // "PATH TEXT": the text field whose path begins the line gets the rest.
        public static void Type(string pathAndText)
        {
            string path = null;
            foreach (var c in s_drawn)
                if ((pathAndText.StartsWith(c.Key + " ") || pathAndText == c.Key) && (path == null || c.Key.Length > path.Length))
                    path = c.Key;
            if (path == null) throw new Exception("no control at " + pathAndText);
            s_typePath = path;
            s_typeText = pathAndText.Length > path.Length ? pathAndText.Substring(path.Length + 1) : "";
        }

        internal static void BeginPass() { s_drawing = new List<KeyValuePair<string, string>>(); s_prefix = "GUI/"; s_lastButton = s_lastLabel = ""; }
        internal static void EndPass() { s_drawn = s_drawing; s_drawing = null; s_click = s_typePath = null; }

        static bool Draw(string path, string shown)
        {
            if (s_drawing == null) return false;
            s_drawing.Add(new KeyValuePair<string, string>(path, path + shown));
            return true;
        }

        internal static bool Button(string text)
        {
            string path = s_prefix + text;
            s_lastButton = text;
            if (!Draw(path, GUI.enabled ? " [button]" : " [button off]") || !GUI.enabled || s_click != path) return false;
            s_click = null;
            return true;
        }

        internal static void Label(string text)
        {
            s_lastLabel = text;
            Draw(s_prefix + text, "");
        }

        internal static string TextField(string text)
        {
            string path = s_prefix + s_lastButton + "/" + s_lastLabel;
            if (!Draw(path, " [input: \"" + text + "\"]") || s_typePath != path) return text;
            s_typePath = null;
            return s_typeText;
        }

        internal static int SelectionGrid(int selected, string[] texts)
        {
            int chosen = selected;
            for (int i = 0; i < texts.Length; i++)
            {
                string path = s_prefix + texts[i];
                if (Draw(path, i == selected ? " [on]" : " [off]") && s_click == path) { s_click = null; chosen = i; }
            }
            return chosen;
        }

        internal static void Window(int id, GUI.WindowFunction func, string title)
        {
            string outer = s_prefix;
            s_prefix = outer + title + "/";
            try { func(id); }
            finally { s_prefix = outer; }
        }
    }
}
