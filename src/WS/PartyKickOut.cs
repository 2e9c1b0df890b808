/*
 * Puts member ReqUid out of the party.
 */
namespace WS
{
	public class PartyKickOut
	{
		public class Req : PacketReq
		{
			public string ReqUid;
		}
	}
}
