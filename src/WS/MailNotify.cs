/*
 * Server-sent mail: its index as a string, and the mail itself.
 */
namespace WS
{
	public class MailNotify
	{
		public class Ack : PacketAck
		{
			public string MailIdx;
			public NetBase.Mail Mail;
		}
	}
}
