namespace WS
{
	/// <summary>
	/// Uids of each team of a match.
	/// </summary>
	public class TeamNotify
	{
		public class Ack : PacketAck
		{
			public string[] BlueTeam;
			public string[] RedTeam;
		}
	}
}
