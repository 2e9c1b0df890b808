namespace Photon.Common
{
	/// <summary>
	/// Photon event codes raised by the game (SendRaiseEvent).
	/// </summary>
	public static class E_EVENTID
	{
		public const byte ETYPE_RECV_PARTY_INFO = 3;
	}
}
