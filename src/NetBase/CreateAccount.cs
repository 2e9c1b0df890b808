/*
 * Creates an account for an id and nickname; like ClientLogin, the reply returns a Uid and
 * SessionKey for later requests.
 */
namespace NetBase
{
	public class CreateAccount
	{
		public class Req : ReqBase
		{
			public string Id;
			public string Nick;

			public Req(string id, string nick)
			{
				Id = id;
				Nick = nick;
			}
		}

		public class Ack : AckBase
		{
			public string Uid;
			public string SessionKey;
		}
	}
}
