namespace NetBase
{
	/// <summary>
	/// What an opened box gives. Type is an E_BOX_TYPE.
	/// </summary>
	public class BoxRewards
	{
		public int Type;
		public int Grade;
		public int Gold;
		public int Cash;
		public BoxRewardItem Chars;
		public BoxRewardItem Costumes;
		public BoxRewardItem Weapons;
	}
}
