// Stands in for the Unity engine: immediate-mode GUI and gizmos; headless, so nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public sealed class GUISkin
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!styles.TryGetValue(styleName, out style)) styles[styleName] = style = new GUIStyle();
            return style;
        }
    }

    public sealed class GUIStyle
    {
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        // Estimated from the text: 0.6 em per character, 1.2 em per line.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? "").Split('\n');
            return new Vector2(0.6f * fontSize * lines.Max(l => l.Length), 1.2f * fontSize * lines.Length);
        }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    // Editor-only gizmos: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
