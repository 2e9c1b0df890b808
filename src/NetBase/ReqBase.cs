namespace NetBase
{
	/// <summary>
	/// Base of every web request. The route is the name of the packet class that holds the Req.
	/// </summary>
	public class ReqBase
	{
		public string SessionKey;
		public string Uid;

		public string GetURL()
		{
			return GetType().DeclaringType.Name;
		}
	}
}
