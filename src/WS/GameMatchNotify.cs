namespace WS
{
	/// <summary>
	/// The room the party members join.
	/// </summary>
	public class GameMatchNotify
	{
		public class Ack : PacketAck
		{
			public string GameId;
		}
	}
}
