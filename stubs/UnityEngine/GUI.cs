// Stand-in for Unity's immediate-mode GUI: only the calls the game's scripts make, written from
// those calls. Nothing is drawn; every call is recorded, so that a host can print the last frame's
// screen, and buttons answer clicks as Unity's do. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }

    public class GUIStyleState { public Color textColor = Color.black; }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;
        public bool wordWrap;
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
        public Font font;
        public GUIStyle[] customStyles = new GUIStyle[0];

        internal static GUISkin Parse(string[] lines)
        {
            GUISkin skin = new GUISkin();
            foreach (string line in lines.Where(l => l.StartsWith("customStyles=")))
                skin.customStyles = Enumerable.Range(0, int.Parse(line.Substring(13))).Select(_ => new GUIStyle()).ToArray();
            return skin;
        }
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public static class GUIUtility
    {
        /// <summary>The id of the control that the mouse went down on, until it goes up; 0 for none.</summary>
        public static int hotControl;
    }

    /// <summary>One control drawn in the last OnGUI pass.</summary>
    public class GuiRecord
    {
        public string Kind, Text, Texture;
        public Rect Rect;
        public bool Enabled;
        public override string ToString() => $"{Kind} {Rect} \"{Text}\"{(Texture != null ? " [" + Texture + "]" : "")}{(Enabled ? "" : " (disabled)")}";
    }

    public static class GUI
    {
        static GUISkin current;
        static readonly GUISkin builtIn = new GUISkin();
        internal static List<GuiRecord> drawn = new List<GuiRecord>(), next;
        static int lastId;
        static bool downTaken;

        public static GUISkin skin { get => current ?? builtIn; set => current = value; }
        public static bool enabled = true;
        public static Color backgroundColor = Color.white;

        internal static void BeginFrame() { next = new List<GuiRecord>(); lastId = 0; downTaken = false; }
        internal static void ResetState() { current = null; enabled = true; backgroundColor = Color.white; }
        internal static void EndFrame()
        {
            drawn = next;
            if (Input.GetMouseButtonUp(0)) GUIUtility.hotControl = 0;
        }

        static void Record(string kind, Rect rect, GUIContent content) =>
            next?.Add(new GuiRecord { Kind = kind, Rect = rect, Text = content.text, Texture = content.image?.name, Enabled = enabled });

        static Vector3 Mouse => new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0);

        public static bool Button(Rect rect, GUIContent content)
        {
            int id = ++lastId;
            Record("Button", rect, content);
            if (Input.GetMouseButtonDown(0) && !downTaken && enabled && GUIUtility.hotControl == 0 && rect.Contains(Mouse))
            {
                GUIUtility.hotControl = id;
                downTaken = true;
            }
            if (Input.GetMouseButtonUp(0) && GUIUtility.hotControl == id)
            {
                GUIUtility.hotControl = 0;
                return enabled && rect.Contains(Mouse);
            }
            return false;
        }
        /// <summary>
        /// The style is ignored in every overload here: it changes neither the record nor how
        /// clicks are handled.
        /// </summary>
        public static bool Button(Rect rect, GUIContent content, GUIStyle style) => Button(rect, content);
        public static bool Button(Rect rect, string text) => Button(rect, new GUIContent(text));
        public static bool Button(Rect rect, string text, GUIStyle style) => Button(rect, new GUIContent(text));
        public static bool Button(Rect rect, Texture image) => Button(rect, new GUIContent(null, image));
        public static bool Button(Rect rect, Texture image, GUIStyle style) => Button(rect, new GUIContent(null, image));

        public static void Label(Rect rect, GUIContent content, GUIStyle style) => Record("Label", rect, content);
        public static void Label(Rect rect, string text) => Record("Label", rect, new GUIContent(text));
        public static void Label(Rect rect, string text, GUIStyle style) => Record("Label", rect, new GUIContent(text));
        public static void Label(Rect rect, Texture image) => Record("Label", rect, new GUIContent(null, image));
        public static void Label(Rect rect, Texture image, GUIStyle style) => Record("Label", rect, new GUIContent(null, image));

        public static void Box(Rect rect, GUIContent content, GUIStyle style) => Record("Box", rect, content);
        public static void Box(Rect rect, string text) => Record("Box", rect, new GUIContent(text));
        public static void Box(Rect rect, string text, GUIStyle style) => Record("Box", rect, new GUIContent(text));

        /// <summary>A null texture draws nothing.</summary>
        public static void DrawTexture(Rect rect, Texture image) { if (image != null) Record("Texture", rect, new GUIContent(null, image)); }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Record("ScrollView", position, new GUIContent(null));
            // The scroll position comes back unchanged, so nothing ever scrolls in this stub;
            // Unity's scroll view moves with the mouse wheel and its scrollbars.
            return scrollPosition;
        }
        public static void EndScrollView() { }
    }
}
