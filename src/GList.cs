/*
 * List subclass whose Sort takes a plain two-argument comparison delegate.
 */
using System.Collections.Generic;

public class GList<T> : List<T>
{
	public delegate int CompareFunc(T a, T b);

	public GList() {}

	public void Sort(CompareFunc func)
	{
		base.Sort(new System.Comparison<T>(func));
	}
}
