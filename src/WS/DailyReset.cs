using System.Collections.Generic;

namespace WS
{
	/// <summary>
	/// Goods: shop piece slot to [item type, id, bought].
	/// </summary>
	public class DailyReset
	{
		public class Ack : PacketAck
		{
			public Dictionary<int, List<int>> Goods;
		}
	}
}
