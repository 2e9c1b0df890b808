namespace WS
{
	/// <summary>
	/// Base of every body the client sends on the websocket.
	/// </summary>
	public class PacketReq
	{
		public string SessionKey;
		public string Uid;
	}
}
