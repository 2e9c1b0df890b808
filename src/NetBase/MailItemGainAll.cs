/*
 * Claims all mail with an empty request; the reply carries Rewards and DeleteIdx.
 */
using System.Collections.Generic;

namespace NetBase
{
	public class MailItemGainAll
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public Rewards Rewards;
			public List<string> DeleteIdx;
		}
	}
}
