/*
 * Server-sent body naming one user in FriendUid, besides Err.
 */
namespace WS
{
	public class FriendRequestNotify
	{
		public class Ack : PacketAck
		{
			public string FriendUid;
		}
	}
}
