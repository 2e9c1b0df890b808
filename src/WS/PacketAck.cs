namespace WS
{
	/// <summary>
	/// Base of every body the server sends on the websocket: a non-empty Err is a failure.
	/// </summary>
	public class PacketAck
	{
		public string Err;
	}
}
