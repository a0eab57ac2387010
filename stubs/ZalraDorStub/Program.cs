// Stand-in for the remote servers the program talks to (ZalraDor RPC service, news servers, sign-up web service).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZalraDorStub
{
    /// <summary>
    /// Stands in for the remote servers the program talks to, on 127.0.0.1: the ZalraDor RPC
    /// service (443), the news servers (119, NNTP) and the sign-up web service (80).
    /// Usage: mono ZalraDorStub.exe [data folder]; prints "ready" once it listens.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../data");
            StubData data = new StubData(Path.GetFullPath(dir));

            Listen(443, stream => new RpcService(data, stream).Serve());
            Listen(119, stream => new NntpService(data, stream).Serve());
            Listen(80, stream => new HttpService(stream).Serve());

            Console.WriteLine("ready");
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Listen(int port, Action<NetworkStream> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();

            Start(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    Start(() =>
                    {
                        try { serve(client.GetStream()); }
                        catch (EndOfStreamException) { }
                        catch (IOException) { }
                        catch (Exception e) { Console.Error.WriteLine("port " + port + ": " + e); }
                        finally { client.Close(); }
                    });
                }
            });
        }

        private static void Start(ThreadStart run)
        {
            new Thread(run) { IsBackground = true }.Start();
        }
    }
}
