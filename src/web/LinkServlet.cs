using obnetro.httpd;

using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.web {
// Redirect links to Zalrador threads to web pages.
internal class LinkServlet : HttpServlet {
  public const string Prefix = "/link/";

  public override void Run(HttpRequest req, HttpResponse res) {
    // Assumes the server mapped this servlet to Prefix; the URI must be at least that long or
    // Substring throws.
    var link = ZalradorLink.ParseLink(req.RequestURI.Substring(Prefix.Length));
    // Only a single thread ID is redirected; any other link is not found.
    if (link != null  &&  link.IsThreadLink  &&  link.IDs.Length == 1) {
      Redirect(res, "/filegroup/" + link.ID);
    } else {
      res.SetStatus(404, "Not found");
    }
  }

  private static void Redirect(HttpResponse res, string path) {
    res.SetStatus(302, "Found");
    res.Header["Location"] = path;
  }
}

} // namespace NntpApp.web
