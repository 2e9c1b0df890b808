// Stand-in for BestHTTP.Forms: the game only imports the namespace; this is its form-encoding choice.
namespace BestHTTP.Forms
{
	public enum HTTPFormUsage { Automatic, UrlEncoded, Multipart }
}
