/*
 * One entry of FriendList's AckList or ReqList: a uid, nickname and time text.
 */
namespace NetBase
{
	public class FriendInfo
	{
		public string Uid;
		public string Nick;
		public string Tm;
	}
}
