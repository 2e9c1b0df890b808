/*
 * Sends a friend request to FriendUid; the Ack adds nothing beyond Err and Date.
 */
namespace NetBase
{
	public class FriendRequest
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
		}
	}
}
