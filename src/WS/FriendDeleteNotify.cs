/*
 * Server-sent body naming one user in FriendUid, besides Err.
 */
namespace WS
{
	public class FriendDeleteNotify
	{
		public class Ack : PacketAck
		{
			public string FriendUid;
		}
	}
}
