/// <summary>
/// The data an effect cue carries to its GFX.callbackPlay handler; GFX only passes it along.
/// </summary>
public class GJSONObject
{
}
