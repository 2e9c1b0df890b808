namespace NetBase
{
	/// <summary>
	/// Base of every web reply: an empty Err means success, Date is the server clock.
	/// </summary>
	public class AckBase
	{
		public string Err;
		public string Date;
	}
}
