// Stand-in for NGUI's containers: UIPanel (alpha, clip region and offset), UIRoot, UIScrollView, UIDragScrollView and UIGrid (lays out its active children by cell size).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary> The clip region's size when clipping, else the screen's. </summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 720;

	/// <summary>
	/// Always manualHeight in this stub, while NGUI's follows its scaling style and can take the
	/// screen's height.
	/// </summary>
	public int activeHeight { get { return manualHeight; } }
	public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; } }

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;

	bool m_hasStart;
	Vector3 m_startPos;
	Vector2 m_startOffset;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Awake()
	{
		m_hasStart = true;
		m_startPos = transform.localPosition;
		UIPanel p = panel;
		if (p != null) m_startOffset = p.clipOffset;
	}

	/// <summary> Moves the content back to where it started. </summary>
	public void ResetPosition()
	{
		// Goes back to the position and clip offset saved in Awake, while NGUI's instead sets the
		// drag amount from the content pivot and bounds.
		if (!m_hasStart) return;
		transform.localPosition = m_startPos;
		UIPanel p = panel;
		if (p != null) p.clipOffset = m_startOffset;
	}

	public void StopMove() { }
}

/// <summary>
/// Holds the reference only, while NGUI's forwards presses, drags and scrolls on its object to that
/// scroll view.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public Comparison<Transform> onCustomSort;

	bool m_reposition;

	/// <summary> Lays the children out on the grid's next update. </summary>
	public bool repositionNow { set { if (value) { m_reposition = true; enabled = true; } } }

	void Start() { Reposition(); }

	void Update()
	{
		if (m_reposition) Reposition();
	}

	List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (onCustomSort != null && sorting != Sorting.Alphabetic && sorting != Sorting.Horizontal && sorting != Sorting.Vertical)
			Sort(list, onCustomSort);
		else if (sorting == Sorting.Alphabetic) Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) Sort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) Sort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return list;
	}

	// a stable sort, as children that compare equal keep their order
	static void Sort(List<Transform> list, Comparison<Transform> cmp)
	{
		var index = new Dictionary<Transform, int>();
		for (int i = 0; i < list.Count; i++) index[list[i]] = i;
		list.Sort((a, b) => { int c = cmp(a, b); return c != 0 ? c : index[a].CompareTo(index[b]); });
	}

	/// <summary> Places the children in cells, row by row (Horizontal) or column by column (Vertical). </summary>
	public void Reposition()
	{
		m_reposition = false;
		List<Transform> list = GetChildList();
		if (arrangement == Arrangement.CellSnap)
		{
			foreach (Transform t in list)
			{
				Vector3 p = t.localPosition;
				if (cellWidth > 0) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
				if (cellHeight > 0) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
				t.localPosition = p;
			}
		}
		else
		{
			int x = 0, y = 0, maxX = 0, maxY = 0;
			foreach (Transform t in list)
			{
				float z = t.localPosition.z;
				t.localPosition = arrangement == Arrangement.Horizontal
					? new Vector3(cellWidth * x, -cellHeight * y, z)
					: new Vector3(cellWidth * y, -cellHeight * x, z);
				maxX = Mathf.Max(maxX, x);
				maxY = Mathf.Max(maxY, y);
				if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
			}
			if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
			{
				Vector2 po = NGUIMath.GetPivotOffset(pivot);
				float w = (arrangement == Arrangement.Horizontal ? maxX : maxY) * cellWidth;
				float h = (arrangement == Arrangement.Horizontal ? maxY : maxX) * cellHeight;
				var shift = new Vector3(-po.x * w, (1f - po.y) * h, 0f);
				foreach (Transform t in list) t.localPosition += shift;
			}
		}
	}
}
