namespace NetBase
{
	/// <summary>
	/// Withdraws a request sent to FriendUid.
	/// </summary>
	public class FriendCancel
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
