/*
 * Lists verification file entries as a table with an icon, an escaped filename and a size column,
 * adding the columns in Print before the base table draws the rows.
 */
using System.Collections.Generic;

using NntpApp.nntp;
using NntpApp.nntp.verify;

namespace NntpApp.web {
// Print a table of files.
internal class WebTableVerifyFile : WebTable<VerifyFileInfo> {
  public WebTableVerifyFile(List<VerifyFileInfo> files) : base(files) {}

  public override void Print(WebContext ctx) {
    AddColumnImage("", "20px", info => WebNntpUtil.GetFileIcon(info.Filename) );
    AddColumn(ctx.GetResource("PAR", "col_filename"),
              info => NntpApp.util.HttpUtil.Escape(info.Filename) );
    // A size of zero or less leaves the cell empty.
    AddColumn(ctx.GetResource("PAR", "col_size"),
              info => info.Size > 0 ? WebNntpUtil.FormatSize(info.Size) : "" );
    base.Print(ctx);
  }
}

} // namespace
