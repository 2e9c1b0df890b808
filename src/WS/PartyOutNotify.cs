/*
 * Server-sent notice that a party member left, named by ReqUid.
 */
namespace WS
{
	public class PartyOutNotify
	{
		public class Ack : PacketAck
		{
			public string ReqUid;
		}
	}
}
