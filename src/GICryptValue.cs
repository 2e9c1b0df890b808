/// <summary>
/// Keeps a value as bytes XORed with a one-byte key. Subclasses convert their type to and from
/// bytes; a read re-scrambles the stored bytes with a fresh key so the memory never holds one
/// pattern for long.
/// </summary>
public abstract class GICryptValue<T>
{
	protected byte m_szKey = 0;
	protected byte[] m_szValue = null;

	public abstract T get();
	public abstract void set(T value);

	protected void _Encrypt(byte[] szPlain)
	{
		m_szValue = new byte[szPlain.Length];
		for (int i = 0; i < szPlain.Length; ++i)
		{
			m_szValue[i] = (byte)(szPlain[i] ^ m_szKey);
		}
	}

	protected byte[] _Decrypt()
	{
		byte[] szPlain = new byte[m_szValue.Length];
		for (int i = 0; i < m_szValue.Length; ++i)
		{
			szPlain[i] = (byte)(m_szValue[i] ^ m_szKey);
		}
		return szPlain;
	}

	// A separate generator keeps reads from drawing on UnityEngine.Random, whose seeded sequences
	// the game replays on every client.
	protected void _Reset()
	{
		if (null == m_szValue)
			return;
		byte[] szPlain = _Decrypt();
		m_szKey = (byte)System.Random.Shared.Next(1, 256);
		_Encrypt(szPlain);
	}
}
