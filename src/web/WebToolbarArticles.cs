/*
 * Builds the article toolbar, taking each label from the Web or Article Toolbar resources.
 */
using NntpApp.util;
using NntpApp.nntp;


namespace NntpApp.web {
public class WebToolbarArticles : WebToolbar {
  public WebToolbarArticles(WebContext ctx) {
    // Both selection buttons call page script on f.ID.
    Add("toolbar-checkall", ctx.GetResource("Web", "select_all"),
        "javascript:checkAll(f.ID)");
    Add("toolbar-checkrange", ctx.GetResource("Web", "select_range"),
        "javascript:checkRange(f.ID)");
    // Passes the command name article.download instead of a script link.
    AddCmd("toolbar-download", ctx.GetResource("Article Toolbar", "bDownload"),
        "article.download");
  }
}

} // namespace
