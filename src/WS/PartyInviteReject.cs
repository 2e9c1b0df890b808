/*
 * Refuses the party invite that came from user ReqUid.
 */
namespace WS
{
	public class PartyInviteReject
	{
		public class Req : PacketReq
		{
			public string ReqUid;
		}
	}
}
