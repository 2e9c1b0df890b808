/*
 * One mailbox entry from MailList: its number, its attached Item and a time text.
 */
namespace NetBase
{
	public class Mail
	{
		public int Id;
		public Item Item;
		public string Tm;
	}
}
