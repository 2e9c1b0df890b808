/*
 * Blocks the user FriendUid on route FriendBlock; no Ack class is declared here.
 */
namespace NetBase
{
	public class FriendBlock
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
