/*
 * Server-sent notice that a user was put out of the party, named by ReqUid.
 */
namespace WS
{
	public class PartyKickOutNotify
	{
		public class Ack : PacketAck
		{
			public string ReqUid;
		}
	}
}
