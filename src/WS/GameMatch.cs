namespace WS
{
	/// <summary>
	/// Sent by a party leader; GameId is the Photon room the leader creates.
	/// </summary>
	public class GameMatch
	{
		public class Req : PacketReq
		{
			public string UserId;
			public int MapId;
			public string[] Uids;
		}

		public class Ack : PacketAck
		{
			public string GameId;
		}
	}
}
