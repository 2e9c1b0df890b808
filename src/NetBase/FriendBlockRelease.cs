/*
 * Lifts the block on FriendUid, the reverse of FriendBlock; no Ack is declared.
 */
namespace NetBase
{
	public class FriendBlockRelease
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
