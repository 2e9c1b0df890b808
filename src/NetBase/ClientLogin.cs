namespace NetBase
{
	/// <summary>
	/// An empty Uid in the reply means no account exists for the id yet.
	/// </summary>
	public class ClientLogin
	{
		public class Req : ReqBase
		{
			public string Id;
			public string Ver;

			public Req(string id, string ver)
			{
				Id = id;
				Ver = ver;
			}
		}

		public class Ack : AckBase
		{
			public string Uid;
			public string SessionKey;
		}
	}
}
