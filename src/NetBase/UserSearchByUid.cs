/*
 * Request holding a FriendUid string, and its reply holding one UserSummary.
 */
namespace NetBase
{
	public class UserSearchByUid
	{
		public class Req : ReqBase
		{
			public string FriendUid;

			public Req(string friendUid)
			{
				FriendUid = friendUid;
			}
		}

		public class Ack : AckBase
		{
			public UserSummary Summary;
		}
	}
}
