/*
 * Sends a social profile id as Fid on route FaceBookAuth; no Ack is declared.
 */
namespace NetBase
{
	public class FaceBookAuth
	{
		public class Req : ReqBase
		{
			public string Fid;

			public Req(string fid)
			{
				Fid = fid;
			}
		}
	}
}
