namespace NetBase
{
	/// <summary>
	/// Opens a box at once for cash; Cash is the balance after.
	/// </summary>
	public class BoxOpenImmediately
	{
		public class Req : ReqBase
		{
			public int Slot;

			public Req(int slot)
			{
				Slot = slot;
			}
		}

		public class Ack : AckBase
		{
			public int Cash;
			public BoxRewards Rewards;
		}
	}
}
