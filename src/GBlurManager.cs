using UnityEngine;

/// <summary>
/// Holds the blurred capture shown behind full-screen UI; Release frees it.
/// </summary>
public class GBlurManager : GSingletonMono<GBlurManager>
{
	private Texture m_texBlur = null;

	public void Release()
	{
		if (null != m_texBlur)
		{
			Destroy(m_texBlur);
			m_texBlur = null;
		}
	}
}
