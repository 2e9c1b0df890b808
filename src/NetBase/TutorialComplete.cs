/*
 * Reports a finished tutorial step by TermID; no Ack class is declared here.
 */
namespace NetBase
{
	public class TutorialComplete
	{
		public class Req : ReqBase
		{
			public int TermID;

			public Req(int termID)
			{
				TermID = termID;
			}
		}
	}
}
