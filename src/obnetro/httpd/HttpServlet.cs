namespace obnetro.httpd
{
	/// <summary>
	/// Handles the requests whose path starts with the prefix it is mapped to on HttpServer.
	/// </summary>
	public abstract class HttpServlet
	{
		public abstract void Run(HttpRequest req, HttpResponse res);
	}
}
