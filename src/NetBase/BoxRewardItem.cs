namespace NetBase
{
	/// <summary>
	/// The pieces offered by a box. Recv is the index given (a normal box) or the id chosen
	/// (a daily box); -1 leaves the choice to the player.
	/// </summary>
	public class BoxRewardItem
	{
		public int[] Id;
		public int[] Cnt;
		public int Recv;
	}
}
