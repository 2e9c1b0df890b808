// Stand-in for NGUI's helpers: BetterList, NGUIMath (pivot offsets, widget bounds) and NGUIText (symbol stripping).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BetterList<T>
{
	readonly List<T> m_items = new List<T>();
	public int size { get { return m_items.Count; } }
	public T this[int i] { get { return m_items[i]; } set { m_items[i] = value; } }
	public void Add(T item) { m_items.Add(item); }
	public bool Remove(T item) { return m_items.Remove(item); }
	public bool Contains(T item) { return m_items.Contains(item); }
}

public static class NGUIMath
{
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		int i = (int)pv;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}

	/// <summary> Bounds of the active widgets at and under t, in t's local space. </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (t == null) return b;
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 c in w.localCorners)
			{
				Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(c));
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
}

public static class NGUIText
{
	static readonly string[] s_tags = { "b", "i", "u", "s", "c", "t", "sub", "sup", "/b", "/i", "/u", "/s", "/c", "/t", "/sub", "/sup", "/url", "-" };

	/// <summary> The text without NGUI's markup: [rrggbb], [rrggbbaa], [-], [b] [i] [u] [s] [sub] [sup] and [url=...] with their closings. </summary>
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int len = text[i] == '[' ? SymbolLength(text, i) : 0;
			if (len > 0) { i += len; continue; }
			sb.Append(text[i++]);
		}
		return sb.ToString();
	}

	static int SymbolLength(string text, int at)
	{
		int close = text.IndexOf(']', at + 1);
		if (close < 0) return 0;
		string inner = text.Substring(at + 1, close - at - 1);
		if (System.Array.IndexOf(s_tags, inner) >= 0 || inner.StartsWith("url=")) return close - at + 1;
		if ((inner.Length == 6 || inner.Length == 8) && IsHex(inner)) return close - at + 1;
		return 0;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s)
			if (!(c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F')) return false;
		return true;
	}
}
