/*
 * Serves one HTTP request per accepted TCP connection on its own thread: it reads the request
 * line, headers and any form-encoded body from the socket, asks the server for a servlet matching
 * the request, and lets that servlet write the response. Query-string and POST body parameters are
 * decoded as UTF-8 and merged into a single parameter set. The connection handles exactly one
 * exchange and is then closed in every case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NntpApp.nntp;
using NntpApp.util;

namespace obnetro.httpd
{
    public class HttpConnection
    {
        private HttpServer server;
        private TcpClient client;
        private Stream stream;

        public HttpConnection(HttpServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
            // Both fields are assigned before the thread starts, so Run can use them as soon as it
            // begins.
            ThreadUtil.StartThread(null, new ThreadStart(this.Run));
        }

        private void Run()
        {
            try
            {
                // Any exception in reading, dispatch or the servlet is logged, not rethrown, and
                // the finally block still releases the socket.
                stream = client.GetStream();
                HttpRequest request = ReadRequest();
                HttpServlet servlet = server.GetServlet(request);
                HttpResponse response = new HttpResponse(stream);
                // These headers are set before the servlet runs, and "close" matches the single
                // request this connection handles.
                response.Header["Content-Type"] = "text/html";
                response.Header["Connection"] = "close";
                servlet.Run(request, response);
                response.Close();
            }
            catch (Exception e)
            {
                AppLog.Log(e);
            }
            finally
            {
                Close();
            }
        }

        private HttpRequest ReadRequest()
        {
            HttpRequest request = new HttpRequest();
            string line = HttpUtil.ReadLine(stream);
            // The request line is split on single spaces into method, URI and version.
            string[] tokens = line.Split(' ');

            if (tokens.Length < 3)
            {
                return null; // error
            }

            request.Method = tokens[0].ToUpper();
            request.RequestURI = tokens[1];
            request.Version = tokens[2];
            request.Header = ReadHeader();

            // The URI is split at the first '?' only, so "/a?x=1?y" gives path "/a" and query
            // "x=1?y".
            int index = request.RequestURI.IndexOf('?');
            if (index == -1)
            {
                request.Path = request.RequestURI;
                request.QueryString = "";
                request.Params = new HttpParams();
            }
            else
            {
                request.Path = request.RequestURI.Substring(0, index);
                request.QueryString = request.RequestURI.Substring(index + 1);
                Map<string, string> map = QueryStringParser.Parse(request.QueryString, Encoding.UTF8);
                request.Params = new HttpParams(map);
            }

            // Body parameters are added with Set after the query parameters have been parsed.
            if (request.Method == "POST")
            {
                // A missing or non-numeric Content-Length falls back to 0, which yields an empty
                // body.
                int length = StringUtil.ToInt(request.Header["Content-Length"], 0);
                byte[] data = ReadBody(length);
                String query = Encoding.UTF8.GetString(data);
                Map<string ,string> map = QueryStringParser.Parse(query, Encoding.UTF8);
                foreach (string key in map.Keys)
                {
                    request.Params.Set(key, map[key]);
                }
            }

            try
            {
                // RemoteAddress stays empty when there is no endpoint or the lookup throws.
                request.RemoteAddress = "";
                if (client.Client.RemoteEndPoint != null)
                {
                    request.RemoteAddress = client.Client.RemoteEndPoint.ToString();
                }
            }
            catch (Exception e)
            {
                AppLog.Log(e);
            }

            return request;
        }

        private byte[] ReadBody(int length)
        {
            MemoryStream body = new MemoryStream();
            byte[] buffer = new byte[8192];
            // A negative length is clamped to 0; 20000 bytes are read in chunks of at most 8192,
            // such as 8192, 8192 and 3616.
            int remaining = Math.Max(length, 0);
            while (remaining > 0)
            {
                int n = stream.Read(buffer, 0, Math.Min(buffer.Length, remaining));
                // A read of zero bytes means the peer closed the stream, so a shorter body is
                // returned.
                if (n <= 0)
                {
                    break;
                }
                body.Write(buffer, 0, n);
                remaining -= n;
            }
            return body.ToArray();
        }

        private HttpHeader ReadHeader()
        {
            List<string> list = new List<string>();
            while (true)
            {
                string line = HttpUtil.ReadLine(stream);
                // An empty line marks the end of the header block.
                if (line.Length == 0)
                {
                    break;
                }
                list.Add(line);
            }
            return HttpHeader.Parse(list.ToArray());
        }

        public void Close()
        {
            // Each step is guarded separately so that a failed flush still lets the stream and the
            // client be closed.
            if (stream != null)
            {
                try
                {
                    stream.Flush();
                } catch
                {
                    // do nothing
                }
                try
                {
                    stream.Close();
                } catch
                {
                    // do nothing
                }

                // Clearing the fields makes any later Close call do nothing.
                stream = null;
            }
            if (client != null)
            {
                try
                {
                    client.Close();
                } catch
                {
                    // do nothing
                }

                client = null;
            }
        }

    }
}
