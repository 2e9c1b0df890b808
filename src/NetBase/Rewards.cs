using System.Collections.Generic;

namespace NetBase
{
	/// <summary>
	/// What claimed mail gives: gold, cash and pieces keyed by a running number.
	/// </summary>
	public class Rewards
	{
		public int Gold;
		public int Cash;
		public Dictionary<string, Item> Chars;
		public Dictionary<string, Item> Costumes;
		public Dictionary<string, Item> Weapons;
	}
}
