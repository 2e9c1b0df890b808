/*
 * Asks to move to channel Idx; the Ack carries only Err.
 */
namespace WS
{
	public class ChannelMove
	{
		public class Req : PacketReq
		{
			public int Idx;
		}

		public class Ack : PacketAck
		{
		}
	}
}
