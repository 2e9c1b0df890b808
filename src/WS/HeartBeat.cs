/*
 * Req sends only the PacketReq fields; Ack returns Date as text.
 */
namespace WS
{
	public class HeartBeat
	{
		public class Req : PacketReq
		{
		}

		public class Ack : PacketAck
		{
			public string Date;
		}
	}
}
