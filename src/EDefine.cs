/// <summary>
/// Shared constants; I_SEC_MIL is the milliseconds in one second.
/// </summary>
public static class EDefine
{
	public const int I_SEC_MIL = 1000;
}
