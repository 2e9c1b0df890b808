/*
 * Empty request on route MailList; the reply holds the Mail entries keyed by string.
 */
using System.Collections.Generic;

namespace NetBase
{
	public class MailList
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public Dictionary<string, Mail> Mails;
		}
	}
}
