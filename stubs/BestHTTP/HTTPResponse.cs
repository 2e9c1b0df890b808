// Stand-in for BestHTTP's HTTPResponse: status, body and headers (names in lower case) of a finished request.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; private set; }
		public byte[] Data { get; private set; }
		public Dictionary<string, List<string>> Headers { get; private set; }
		public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
		public string DataAsText { get { return Data == null ? string.Empty : Encoding.UTF8.GetString(Data); } }

		internal HTTPResponse(int statusCode, byte[] data, Dictionary<string, List<string>> headers)
		{
			StatusCode = statusCode;
			Data = data;
			Headers = headers;
		}
	}
}
