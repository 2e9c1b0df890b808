namespace NetBase
{
	/// <summary>
	/// List is the current ranking, PreList the previous one.
	/// </summary>
	public class WPTopRanking
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public WPRank[] List;
			public WPRank[] PreList;
		}
	}
}
