/*
 * Invites user ReqUid to a party for map MapId.
 */
namespace WS
{
	public class PartyInvite
	{
		public class Req : PacketReq
		{
			public string ReqUid;
			public int MapId;
		}
	}
}
