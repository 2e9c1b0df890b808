/*
 * Frees unused Resources assets, then forces a garbage collection.
 */
using UnityEngine;

public static class GGC
{
	public static void gc()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
