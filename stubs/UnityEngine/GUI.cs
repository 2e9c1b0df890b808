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
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
	}

	public class GUIStyleState { public Color textColor = Color.black; }

	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			normal = new GUIStyleState { textColor = other.normal.textColor };
		}
		/// <summary>
		/// Unity measures the font's glyphs, but this stub takes the longest line's length times
		/// 0.6 of the font size (13 when unset) by the line count times 1.2, so "ab\ncde" gives
		/// 23.4 by 31.2.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			int size = fontSize > 0 ? fontSize : 13;
			string[] lines = (content?.text ?? "").Split('\n');
			int w = 0;
			foreach (string l in lines) w = Math.Max(w, l.Length);
			return new Vector2(w * size * 0.6f, lines.Length * size * 1.2f);
		}
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
	}
}
