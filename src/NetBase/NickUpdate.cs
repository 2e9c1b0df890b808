/*
 * Changes the player's nickname on route NickUpdate; the reply returns a Nick.
 */
namespace NetBase
{
	public class NickUpdate
	{
		public class Req : ReqBase
		{
			public string Nick;

			public Req(string nick)
			{
				Nick = nick;
			}
		}

		public class Ack : AckBase
		{
			public string Nick;
		}
	}
}
