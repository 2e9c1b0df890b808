/*
 * Empty request on route AccountData; the reply carries an IP address and the Account.
 */
namespace NetBase
{
	public class AccountData
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public string IpAddr;
			public Account Account;
		}
	}
}
