// Stand-in for UnityEngine.UI and UnityEngine.SocialPlatforms: the few types behind the game's `using` lines (NGUI draws the game's UI).
namespace UnityEngine.UI
{
	public class Graphic : Behaviour { }
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { string id { get; } string userName { get; } bool authenticated { get; } }
}
