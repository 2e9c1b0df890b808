namespace NetBase
{
	/// <summary>
	/// Starts opening the box in the slot.
	/// </summary>
	public class BoxUse
	{
		public class Req : ReqBase
		{
			public int Slot;

			public Req(int slot)
			{
				Slot = slot;
			}
		}
	}
}
