using UnityEngine;

public static class GLayer
{
	/// <summary>
	/// Sets the layer of go and of everything under it.
	/// </summary>
	public static void SetLayer(GameObject go, int nLayer)
	{
		if (null == go)
			return;

		go.layer = nLayer;
		foreach (Transform tmChild in go.transform)
		{
			SetLayer(tmChild.gameObject, nLayer);
		}
	}
}
