/*
 * Server-sent party member list, one string per member in Members.
 */
namespace WS
{
	public class PartyDataNotify
	{
		public class Ack : PacketAck
		{
			public string[] Members;
		}
	}
}
