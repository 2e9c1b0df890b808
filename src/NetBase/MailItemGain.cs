/*
 * Claims the mail at MailIdx; the reply gives its Rewards and, in DeleteIdx, the keys of the mail
 * now deleted.
 */
using System.Collections.Generic;

namespace NetBase
{
	public class MailItemGain
	{
		public class Req : ReqBase
		{
			public string MailIdx;

			public Req(string mailIdx)
			{
				MailIdx = mailIdx;
			}
		}

		public class Ack : AckBase
		{
			public Rewards Rewards;
			public List<string> DeleteIdx;
		}
	}
}
