/*
 * Converts raw NFO bytes into HTML text by turning them into a string with ZalraDorNfo, trimming
 * trailing whitespace, then wrapping each line and ending it with CRLF. Within each piece, links
 * found by FindLinkUtil become anchor tags, and all other text is HTML-escaped. Null or empty
 * input gives an empty string.
 */
using System;
using System.Text;
using NntpApp.util;
using NntpApp.nntp.zalrador;

namespace NntpApp.web {
    class WebNfoFile {
        public static string Convert(byte[] data) {
            if(data == null || data.Length == 0) { return ""; }
            string nfo = ZalraDorNfo.ConvertNfoToString(data);
            nfo = ZalraDorNfo.RightTrim(nfo).TrimEnd();
            return ProcessLines(nfo);
        }

        private static string ProcessLines(string str) {
            if(str == null) { return ""; }
            StringBuilder buf = new StringBuilder();
            foreach(string nfoLine in StringUtil.SplitLines(str)) {
                string line = nfoLine;
                // Lines of 140 or more characters are split at the first space at or after index
                // 120 if it falls before 140, otherwise cut hard at 140. For example, a space at
                // 130 gives a 130-character piece, and that space is dropped.
                while(line.Length >= 140) {
                    int cut = line.IndexOf(' ', 120);
                    if(cut == -1 || cut >= 140) {
                        cut = 140;
                    }
                    EncodeLinks(buf, line.Substring(0, cut));
                    buf.Append("\r\n");
                    line = line.Substring(cut < line.Length && line[cut] == ' ' ? cut + 1 : cut);
                }
                EncodeLinks(buf, line);
                buf.Append("\r\n");
            }
            return buf.ToString();
        }

        private static void EncodeLinks(StringBuilder buf, string txt) {
            while(txt.Length > 0) {
                int startIndex, length;
                string href = FindLinkUtil.FindLink(txt, out startIndex, out length);
                if(href == null) {
                    EncodeText(buf, txt);
                    return;
                }
                string linkText = txt.Substring(startIndex, length);
                EncodeText(buf, txt.Substring(0, startIndex));
                // The href is escaped on its own, apart from the visible link text.
                buf.Append("<a href=\"" + HttpUtil.Escape(href) + "\">");
                EncodeText(buf, linkText);
                buf.Append("</a>");
                // The loop goes on after the link, since each FindLink result is relative to the
                // remaining text.
                txt = txt.Substring(startIndex + length);
            }
        }

        private static void EncodeText(StringBuilder buf, string txt) {
            if(txt.Length > 0) {
                // Spaces become &nbsp; after escaping, so runs of spaces keep their width in HTML.
                buf.Append(HttpUtil.Escape(txt).Replace(" ", "&nbsp;"));
            }
        }
    }
}
