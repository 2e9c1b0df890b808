/*
 * Request holding one Fid string, and its reply holding one UserSummary.
 */
namespace NetBase
{
	public class UserSearchByFB
	{
		public class Req : ReqBase
		{
			public string Fid;

			public Req(string fid)
			{
				Fid = fid;
			}
		}

		public class Ack : AckBase
		{
			public UserSummary Summary;
		}
	}
}
