/*
 * Request on route BoxAdd; the reply names the Slot the new BoxInven fills.
 */
namespace NetBase
{
	public class BoxAdd
	{
		public class Req : ReqBase
		{
		}

		public class Ack : AckBase
		{
			public int Slot;
			public BoxInven box;
		}
	}
}
