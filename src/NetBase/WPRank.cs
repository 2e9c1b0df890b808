/*
 * One ranking row: a user's Uid, Nick, Lv and Score; fields only.
 */
namespace NetBase
{
	public class WPRank
	{
		public string Uid;
		public string Nick;
		public int Lv;
		public int Score;
	}
}
