/*
 * Inst returns the stored instance, else finds one in the scene, else creates a GameObject named
 * [T] with a T added. Awake marks the object to survive scene loads.
 */
using UnityEngine;

public class GSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T g_Instance;

	public static T Inst
	{
		get
		{
			if (null == g_Instance)
			{
				var obj = FindObjectOfType(typeof(T)) as T;
				g_Instance = obj;

				if (null == obj)
				{
					string name = typeof(T).ToString();
					var singleton = new GameObject(string.Format("[{0}]", name));
					g_Instance = singleton.AddComponent<T>();
				}
			}
			return g_Instance;
		}
	}

	public static bool IsValid()
	{
		return (null != g_Instance);
	}

	public virtual void Awake()
	{
		DontDestroyOnLoad(this);
	}
}
