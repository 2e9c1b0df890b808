/// <summary>
/// Empty class deriving from GSingletonMono&lt;SAAchievementsManager&gt;, adding no members.
/// </summary>
public class SAQuestManager : GSingletonMono<SAAchievementsManager>
{
}
