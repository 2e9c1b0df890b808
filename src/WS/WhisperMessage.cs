namespace WS
{
	/// <summary>
	/// The Ack is the sender's own copy; the receiver gets a ChannelMsgRecv of type Whisper.
	/// </summary>
	public class WhisperMessage
	{
		public class Req : PacketReq
		{
			public string TargetNick;
			public string TargetUid;
			public string Msg;
		}

		public class Ack : PacketAck
		{
			public string TargetUid;
			public string TargetNick;
			public string Msg;
		}
	}
}
