using System.Collections.Generic;

namespace NetBase
{
	/// <summary>
	/// AckList holds the requests received, ReqList the requests sent.
	/// </summary>
	public class FriendList
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public List<string> Friends;
			public List<string> BlockList;
			public List<FriendInfo> AckList;
			public List<FriendInfo> ReqList;
		}
	}
}
