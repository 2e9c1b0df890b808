/*
 * Removes FriendUid from the friends on route FriendDelete; no Ack is declared.
 */
namespace NetBase
{
	public class FriendDelete
	{
		public class Req : ReqBase
		{
			public string FriendUid;

			public Req(string friendUid)
			{
				FriendUid = friendUid;
			}
		}
	}
}
