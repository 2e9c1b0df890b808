namespace NetBase
{
	/// <summary>
	/// Gold and Cash are the balances after the purchase.
	/// </summary>
	public class ShopBuyGoods
	{
		public class Req : ReqBase
		{
			public int Id;

			public Req(int id)
			{
				Id = id;
			}
		}

		public class Ack : AckBase
		{
			public int Gold;
			public int Cash;
			public BoxRewards Rewards;
		}
	}
}
