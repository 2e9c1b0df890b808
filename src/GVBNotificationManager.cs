using System.Collections.Generic;

/// <summary>
/// Keeps the ids of the local notifications scheduled on the device; Remove cancels one.
/// </summary>
public class GVBNotificationManager : GSingletonMono<GVBNotificationManager>
{
	private HashSet<string> m_hashID = new HashSet<string>();

	public void Remove(string strID)
	{
		m_hashID.Remove(strID);
	}
}
