/// <summary>
/// Creates one shared T on the first Inst access; IsValid tells whether that has happened yet.
/// </summary>
public class GSingleton<T> where T : class, new()
{
	private static T g_Instance = null;

	public static T Inst
	{
		get
		{
			if (null == g_Instance)
			{
				g_Instance = new T();
			}
			return g_Instance;
		}
	}

	public static bool IsValid()
	{
		return (null != g_Instance);
	}
}
