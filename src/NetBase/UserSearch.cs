/*
 * Looks a user up by nickname; the reply carries a UserSummary for that user.
 */
namespace NetBase
{
	public class UserSearch
	{
		public class Req : ReqBase
		{
			public string Nick;

			public Req(string nick)
			{
				Nick = nick;
			}
		}

		public class Ack : AckBase
		{
			public UserSummary Summary;
		}
	}
}
