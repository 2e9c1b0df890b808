namespace NetBase
{
	/// <summary>
	/// Accepts a request received from FriendUid.
	/// </summary>
	public class FriendAllow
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
