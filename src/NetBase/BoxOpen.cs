namespace NetBase
{
	/// <summary>
	/// Opens a box whose opening time has run out.
	/// </summary>
	public class BoxOpen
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
			public BoxRewards Rewards;
		}
	}
}
