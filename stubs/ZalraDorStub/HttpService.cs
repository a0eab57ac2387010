// Stand-in for the trial-account sign-up web service (HTTP, port 80).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ZalraDorStub
{
    /// <summary>
    /// Stands in for the trial-account sign-up web service (port 80), which creates no accounts
    /// here: every request gets a refusal line.
    /// </summary>
    public class HttpService
    {
        private NetworkStream stream;

        public HttpService(NetworkStream stream)
        {
            this.stream = stream;
        }

        public void Serve()
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
            }

            byte[] body = Encoding.ASCII.GetBytes("error-trial accounts cannot be created: the sign-up service is not available\n");
            string head = "HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }
    }
}
