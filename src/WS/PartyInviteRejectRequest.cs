/*
 * Server-sent notice of a refused party invite; ReqUid names the user.
 */
namespace WS
{
	public class PartyInviteRejectRequest
	{
		public class Ack : PacketAck
		{
			public string ReqUid;
		}
	}
}
