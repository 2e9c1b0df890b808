/*
 * A user's status: Lobby, Party or InGame, numbered 0 to 2.
 */
namespace WS
{
	public enum E_MY_STATUS
	{
		Lobby,
		Party,
		InGame,
	}
}
