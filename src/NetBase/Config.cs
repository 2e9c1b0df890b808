namespace NetBase
{
	/// <summary>
	/// The server settings sent at login (ConfigInfo).
	/// </summary>
	public class Config
	{
	}
}
