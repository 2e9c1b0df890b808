namespace NetBase
{
	/// <summary>
	/// A box slot (Arena 0: empty). IsUse is 1 once opening has started, and Tm is then the time it
	/// can be opened.
	/// </summary>
	public class BoxInven
	{
		public int Arena;
		public int Grade;
		public int IsUse;
		public string Tm;
	}
}
