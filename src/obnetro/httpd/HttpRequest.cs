namespace obnetro.httpd
{
	/// <summary>
	/// A request as HttpConnection read it. Path is the URI before "?", not URL-decoded; Params
	/// holds the query string's parameters and, for a POST, the form body's.
	/// </summary>
	public class HttpRequest
	{
		public string Method;
		public string RequestURI;
		public string Version;
		public HttpHeader Header;
		public string Path;
		public string QueryString;
		public HttpParams Params;
		public string RemoteAddress;
	}
}
