// Stand-in for the Unity engine's textures and immediate-mode GUI (UnityEngine), not a renderer:
// nothing is drawn, but GUI.Label records the text of each call so the host can read the screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum ScaleMode
    {
        StretchToFill
    }

    public enum TextAnchor
    {
        MiddleLeft,
        MiddleCenter
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum EventType
    {
        Layout,
        Repaint
    }

    /// <summary>
    /// The GUI event being handled: the host sends OnGUI once a frame, as the repaint.
    /// </summary>
    public class Event
    {
        public static Event current = new Event();
        public EventType type = EventType.Repaint;
    }

    public class Texture2D : Object
    {
        private Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _pixels = new Color[width * height];
        }

        public static Texture2D whiteTexture { get; } = White();

        public TextureWrapMode wrapMode { get; set; }

        public FilterMode filterMode { get; set; }

        public void SetPixels(Color[] colors)
        {
            _pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// The engine uploads the pixels to the graphics card here; there is none.
        /// </summary>
        public void Apply()
        {
        }

        private static Texture2D White()
        {
            Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            for (int i = 0; i < tex._pixels.Length; i++) tex._pixels[i] = Color.white;
            return tex;
        }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        /// <summary>
        /// Copies every setting; the copy gets its own normal state.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            alignment = other.alignment;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            normal.textColor = other.normal.textColor;
        }

        public int fontSize { get; set; }

        public TextAnchor alignment { get; set; }

        public FontStyle fontStyle { get; set; }

        public bool wordWrap { get; set; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public static class GUI
    {
        /// <summary>
        /// Not in the engine: the text of each Label call, in order, until the host clears it.
        /// </summary>
        public static readonly List<string> labels = new List<string>();

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static Color color { get; set; } = Color.white;

        public static GUISkin skin { get; } = new GUISkin();

        public static void DrawTexture(Rect position, Texture2D image)
        {
        }

        public static void DrawTexture(Rect position, Texture2D image, ScaleMode scaleMode, bool alphaBlend)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(text);
        }
    }
}
