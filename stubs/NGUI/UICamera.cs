// Stand-in for NGUI's UICamera: the list of UI cameras, the current and main camera, and the modified copy's pressed-check lock (only one object may take presses).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static BetterList<UICamera> list = new BetterList<UICamera>();

	static Camera s_current;

	/// <summary> Where the last touch hit, in world space. </summary>
	public static Vector3 lastWorldPosition;

	/// <summary> The object that alone may be pressed while a tutorial step holds the check; null when none. </summary>
	public static GameObject checkPressed { get; private set; }

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	/// <summary> The camera of the last UI event; the first UI camera until one happens. </summary>
	public static Camera currentCamera
	{
		get { return s_current != null ? s_current : mainCamera; }
		set { s_current = value; }
	}

	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < list.size; i++)
				if (list[i] != null && list[i].cachedCamera != null) return list[i].cachedCamera;
			return null;
		}
	}

	public static void SetCheckPressed(GameObject go) { checkPressed = go; }
	public static void ResetCheckPressed() { checkPressed = null; }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }
}
