/*
 * Accepts a party invite; ReqUid names the user who sent it.
 */
namespace WS
{
	public class PartyInviteAccept
	{
		public class Req : PacketReq
		{
			public string ReqUid;
		}
	}
}
