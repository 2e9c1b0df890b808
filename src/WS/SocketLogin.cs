namespace WS
{
	/// <summary>
	/// Idx is the chat channel the server put the user in.
	/// </summary>
	public class SocketLogin
	{
		public class Req : PacketReq
		{
			public string Nick;
			public string MacAddr;
			public int OS;
		}

		public class Ack : PacketAck
		{
			public int Idx;
		}
	}
}
