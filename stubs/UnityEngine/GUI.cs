// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle): nothing is drawn; each pass
// records its controls as text, and a click, typed text or slider value that the host set in
// Host.cs is taken by the control it addresses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public RectOffset padding;
        public RectOffset margin;
        public float fixedHeight;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            onNormal = new GUIStyleState { background = other.onNormal.background, textColor = other.onNormal.textColor };
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            padding = other.padding;
            margin = other.margin;
            fixedHeight = other.fixedHeight;
        }
    }

    public class GUISkin
    {
        public GUIStyle window = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle toggle = new GUIStyle();
    }

    public class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; } = new GUISkin();

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            Host.Draw("Window", text, null);
            func(id);
            // Returns clientRect unchanged, where Unity returns the window's rect after any
            // dragging.
            return clientRect;
        }

        public static void BringWindowToFront(int windowID) { }

        /// <summary>
        /// Does nothing in this stub; in Unity it lets the user drag the window.
        /// </summary>
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();

        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        /// <summary>
        /// Hands the position back unchanged, where Unity returns the scroll position after the
        /// user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) => Host.Draw("Label", text, null);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Host.Draw("Label", text, null);

        public static bool Button(string text, params GUILayoutOption[] options) => Button(text, GUI.skin.button, options);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => (bool)Host.Draw("Button", text, false, input => true);

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) =>
            (bool)Host.Draw("Toggle", text, value, input => !value);

        public static string TextField(string text, params GUILayoutOption[] options) =>
            (string)Host.Draw("TextField", text, text, input => (string)input);

        /// <summary>As in Unity, the value comes back clamped to the slider's range.</summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) =>
            (float)Host.Draw("Slider", null, Math.Clamp(value, leftValue, rightValue), input => Math.Clamp((float)input, leftValue, rightValue));
    }
}
