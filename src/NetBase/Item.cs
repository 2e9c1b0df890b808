/*
 * Type, Id and Amount of one thing attached to Mail or listed in Rewards.
 */
namespace NetBase
{
	public class Item
	{
		public int Type;
		public int Id;
		public int Amount;
	}
}
