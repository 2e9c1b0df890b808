/*
 * Chat line Msg sent to the channel under nickname Nick.
 */
namespace WS
{
	public class SendMessage
	{
		public class Req : PacketReq
		{
			public string Nick;
			public string Msg;
		}
	}
}
