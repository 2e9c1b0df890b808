// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUIContent): nothing is drawn; sizes are estimated from the text.
using System;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public static GUIContent none { get { return new GUIContent(); } }
	}

	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }

	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			normal = new GUIStyleState { textColor = other.normal.textColor };
		}
		public static GUIStyle none { get { return new GUIStyle(); } }
		public Vector2 CalcSize(GUIContent content)
		{
			int size = fontSize > 0 ? fontSize : 13;
			string[] lines = (content?.text ?? "").Split('\n');
			int w = 0;
			foreach (string l in lines) w = Math.Max(w, l.Length);
			return new Vector2(w * size * 0.6f, lines.Length * size * 1.2f);
		}
		public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
	}

	public class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), textField = new GUIStyle();
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static string TextField(Rect position, string text) { return text; }
	}

	public static class GUILayout
	{
		public static void Label(string text, params object[] options) { }
		public static bool Button(string text, params object[] options) { return false; }
	}
}
