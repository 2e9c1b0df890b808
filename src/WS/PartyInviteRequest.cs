namespace WS
{
	/// <summary>
	/// ReqUid invites this user to a party for MapId.
	/// </summary>
	public class PartyInviteRequest
	{
		public class Ack : PacketAck
		{
			public string ReqUid;
			public int MapId;
		}
	}
}
