using System;
using System.Globalization;

public static class GValueParse
{
	/// <summary>
	/// 0 for text that is not a whole number.
	/// </summary>
	public static int IntParse(string strValue)
	{
		int value;
		int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static long Int64Parse(string strValue)
	{
		long value;
		long.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	/// <summary>
	/// Server dates (ISO text or an HTTP date header); default(DateTime) for anything else.
	/// </summary>
	public static DateTime DateParse(string strValue)
	{
		DateTime value;
		DateTime.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
		return value;
	}

	/// <summary>
	/// A member name (any case) or its number; throws for anything else.
	/// </summary>
	public static T EnumParse<T>(string strValue) where T : struct
	{
		return (T)Enum.Parse(typeof(T), strValue, true);
	}
}
