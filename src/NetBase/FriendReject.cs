namespace NetBase
{
	/// <summary>
	/// Refuses a request received from FriendUid.
	/// </summary>
	public class FriendReject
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
