/*
 * Queue subclass that adds nothing beyond a parameterless constructor.
 */
using System.Collections.Generic;

public class GQueue<T> : Queue<T>
{
	public GQueue() {}
}
