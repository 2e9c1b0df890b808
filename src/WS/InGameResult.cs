namespace WS
{
	/// <summary>
	/// The reward of a match; Slot is the box slot filled, -1 for none.
	/// </summary>
	public class InGameResult
	{
		public class Ack : PacketAck
		{
			public int Slot;
			public int DailyBoxCnt;
			public int Gold;
			public int WinPoint;
			public NetBase.BoxInven Box;
		}
	}
}
