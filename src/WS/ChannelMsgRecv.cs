namespace WS
{
	/// <summary>
	/// A chat line pushed to the channel (or to one user for a whisper). Type is an E_CHAT.
	/// </summary>
	public class ChannelMsgRecv
	{
		public string Uid;
		public string Nick;
		public string Msg;
		public int Type;
	}
}
