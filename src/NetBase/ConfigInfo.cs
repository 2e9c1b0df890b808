/*
 * Empty request on route ConfigInfo; the reply wraps the server settings in a Config.
 */
namespace NetBase
{
	public class ConfigInfo
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public Config Info;
		}
	}
}
