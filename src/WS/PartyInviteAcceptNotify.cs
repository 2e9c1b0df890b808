/*
 * Server-sent notice of an accepted party invite; ReqUid names the user.
 */
namespace WS
{
	public class PartyInviteAcceptNotify
	{
		public class Ack : PacketAck
		{
			public string ReqUid;
		}
	}
}
