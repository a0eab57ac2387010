using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using NntpApp.nntp;

namespace obnetro.httpd {

public class HttpServer {
  System.Collections.Generic.List<Mapping> servlets
    = new System.Collections.Generic.List<Mapping>();
  TcpListener listener;
  volatile bool cancel;

  public HttpServer() {}

  // Return a servlet to process the request.  If no specific servlet
  // needs to process the request return an appropriate default.
  public HttpServlet GetServlet(HttpRequest req) {
    // Mappings are tried in the order they were added and the first prefix match wins, so a
    // shorter prefix added earlier hides longer ones after it.
    foreach (Mapping m in servlets) {
      if (m.Matches(req)) {
        return m.Servlet;
      }
    }
    // A new instance per unmatched request, so nothing is shared between them.
    return new NotFoundServlet();
  }

  public void AddServlet(string path, HttpServlet servlet) {
    var m = new Mapping();
    m.Path = path;
    m.Servlet = servlet;
    servlets.Add(m);
  }

  public void Bind(IPAddress addr, int port) {
    if (listener != null) {
      Cancel();
      // Cancel() sets the flag, so it is cleared here or Run() would exit at once after a rebind.
      cancel = false;
    }
    listener = new TcpListener(addr, port);
    listener.Start();
  }

  // Interrupt the server and cause it to cease returning new connections.
  public void Cancel() {
    if (listener != null) {
      try {
	listener.Stop();
      } catch (Exception ex) {
	AppLog.Log(ex);
      }
      listener = null;
    }
    cancel = true;
  }

  // Run an Http server.  Bind() needs to be called first.  It
  // will not return until somebody calls Cancel().
  public void Run() {
    try {
      while (!cancel) {
	try {
	  // Blocks until a client connects; Stop() from another thread ends the wait by throwing,
	  // which breaks the loop.
	  TcpClient sock = listener.AcceptTcpClient();
	  new HttpConnection(this, sock);
	}
	catch (InvalidOperationException) {
	  // listener.Stop() possibly called on other thread
	  break;
	}
	catch (ThreadAbortException) {
	  break;
	}
	catch (Exception ex) {
          AppLog.Log(ex);
	}
      }
    }
    finally {
      // Reads the field once because Cancel() may set it to null on another thread between the
      // test and the call.
      var l = listener;
      if (l != null) l.Stop();
    }
  }

  public void Stop() {
    if (listener != null) listener.Stop();
  }

  // Maps request paths to servlets.
  private class Mapping {
    public string Path;
    public HttpServlet Servlet;

    public bool Matches(HttpRequest req) {
      // Plain prefix test with the current culture's rules: "/link" also matches "/linker", and an
      // empty path matches every request.
      return req.Path.StartsWith(Path);
    }
  }

  // A servlet that always returns not found.
  private class NotFoundServlet : HttpServlet {
    public override void Run(HttpRequest req, HttpResponse res) {
      res.SetStatus(404, "Not found");
    }
  }
}

} // namespace
