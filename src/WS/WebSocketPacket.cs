namespace WS
{
	/// <summary>
	/// One websocket text frame: the action name and its body, itself JSON text.
	/// </summary>
	public class WebSocketPacket
	{
		public string Action;
		public string Body;
	}
}
