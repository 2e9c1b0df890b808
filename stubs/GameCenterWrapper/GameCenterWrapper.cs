// Stand-in for the GameCenterWrapper plugin: the game only imports its namespace (Game Center is iOS; this player is Android).
namespace GameCenterWrapper
{
	public static class GameCenterBinding { }
}
