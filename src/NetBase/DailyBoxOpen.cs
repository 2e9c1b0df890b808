/*
 * Opens the daily box with an empty request; the reply lists its BoxRewards.
 */
namespace NetBase
{
	public class DailyBoxOpen
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public BoxRewards Rewards;
		}
	}
}
