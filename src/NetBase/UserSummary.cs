/*
 * Plain fields for one user: Uid, Nick, Exp, WP and TmAcc; no logic.
 */
namespace NetBase
{
	public class UserSummary
	{
		public string Uid;
		public string Nick;
		public int Exp;
		public int WP;
		public string TmAcc;
	}
}
