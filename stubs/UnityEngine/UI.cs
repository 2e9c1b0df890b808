// Stand-in for UnityEngine.UI and UnityEngine.SocialPlatforms: the few types behind the game's `using` lines (NGUI draws the game's UI).
namespace UnityEngine.UI
{
	public class Graphic : Behaviour { public Color color = Color.white; public bool raycastTarget = true; }
	public class Text : Graphic { public string text = ""; public Font font; public int fontSize = 14; }
	public class Image : Graphic { public Sprite sprite; public float fillAmount = 1f; }
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { string id { get; } string userName { get; } bool authenticated { get; } }
}
