// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel): plain holders of what they would draw, with the modified copy's grayscale.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
	public Transform cachedTransform { get { return transform; } }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected float mGrayscale;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }
	/// <summary> The modified copy's grey-out amount: 0 in colour, 1 fully grey. </summary>
	public float grayscale { get { return mGrayscale; } set { mGrayscale = value; } }

	/// <summary> Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right. </summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	/// <summary> The rectangle's corners in local space: bottom-left, top-left, top-right, bottom-right. </summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 o = pivotOffset;
			float x0 = -o.x * mWidth, y0 = -o.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Flip mFlip = Flip.Nothing;
	public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName = "";
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null)
		{
			width = mTexture.width;
			height = mTexture.height;
		}
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] Color mEffectColor = Color.black;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

	/// <summary> The link under the point; with no glyph layout here, the text's last [url=...] link (the latest line's), or null. </summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		int at = mText.LastIndexOf("[url=", System.StringComparison.Ordinal);
		if (at < 0) return null;
		int end = mText.IndexOf(']', at);
		return end < 0 ? null : mText.Substring(at + 5, end - at - 5);
	}
}
