/*
 * Sent when the party breaks up; Members lists who it concerns.
 */
namespace WS
{
	public class PartyOut
	{
		public class Req : PacketReq
		{
			public string[] Members;
		}
	}
}
