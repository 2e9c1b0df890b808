/*
 * Level and piece count of one owned character, costume or weapon in Account.
 */
namespace NetBase
{
	public class Inven
	{
		public int Lv;
		public int Cnt;
	}
}
