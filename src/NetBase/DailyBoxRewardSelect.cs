namespace NetBase
{
	/// <summary>
	/// The piece the player picked from the daily box.
	/// </summary>
	public class DailyBoxRewardSelect
	{
		public class Req : ReqBase
		{
			public int Type;
			public int Id;
			public int Amount;

			public Req(int type, int id, int amount)
			{
				Type = type;
				Id = id;
				Amount = amount;
			}
		}
	}
}
