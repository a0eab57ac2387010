using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using NntpApp.nntp.proxy;

namespace NntpApp.nntp {

	/// <summary>
	/// One NNTP connection to the first address of a news server. Logs in only when the server
	/// asks for it (480).
	/// </summary>
	public class NntpProtocol : IDisposable {

		public delegate void GroupReceiver(Newsgroup group);

		private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

		private static long bytesNormal;
		private static long bytesFlatrate;

		private NewsServer server;
		private Socket socket;
		private Stream stream;
		private string group;

		public NntpProtocol(NewsServer server) {
			this.server = server;
			NewsServer.Address address = server.Addresses[0];
			socket = SocketFactory.Instance.Connect(address.Host, address.Port, false, 10);
			try {
				socket.SetSendTimeout(30000);
				socket.SetReceiveTimeout(30000);
				stream = new BufferedStream(socket.GetStream());
				string greeting = ReadResponse();
				if (!greeting.StartsWith("200") && !greeting.StartsWith("201")) {
					throw new IOException(greeting);
				}
			} catch (Exception) {
				socket.Close();
				throw;
			}
			NntpConnectionPool.Instance.Opened(server);
		}

		/// <summary>
		/// Bytes received from all news servers since the start: from normal servers, flatrate
		/// servers, or both.
		/// </summary>
		public static long GetBytesReceived(bool normal, bool flatrate) {
			return (normal ? Interlocked.Read(ref bytesNormal) : 0) + (flatrate ? Interlocked.Read(ref bytesFlatrate) : 0);
		}

		/// <summary>
		/// Selects the group with GROUP; without force, nothing is sent when it is already selected.
		/// </summary>
		public void SelectGroup(string group, bool force) {
			if (!force && group == this.group) {
				return;
			}
			Command("GROUP " + group, "211");
			this.group = group;
		}

		/// <summary>
		/// The body of an article as the server sends it, lines ending in CRLF, dots unstuffed.
		/// </summary>
		public byte[] Body(string messageID) {
			if (!messageID.StartsWith("<")) {
				messageID = "<" + messageID + ">";
			}
			Stopwatch time = Stopwatch.StartNew();
			NntpConnectionPool.Instance.SetActive(server, true);
			try {
				Command("BODY " + messageID, "222");
				MemoryStream body = new MemoryStream();
				while (true) {
					byte[] line = ReadLine();
					if (line.Length == 1 && line[0] == '.') {
						break;
					}
					int start = line.Length > 1 && line[0] == '.' && line[1] == '.' ? 1 : 0;
					body.Write(line, start, line.Length - start);
					body.WriteByte((byte)'\r');
					body.WriteByte((byte)'\n');
				}
				NewsServerList.Instance.AddDownloaded(server.ID, body.Length, time.Elapsed.TotalSeconds);
				return body.ToArray();
			} finally {
				NntpConnectionPool.Instance.SetActive(server, false);
			}
		}

		public void Dispose() {
			try {
				Command("QUIT", "205");
			} finally {
				socket.Close();
				NntpConnectionPool.Instance.Closed(server);
			}
		}

		/// <summary>
		/// Sends a command and checks the reply code; a 480 reply logs in and sends it again.
		/// </summary>
		private string Command(string command, string expected) {
			string response = Send(command);
			if (response.StartsWith("480")) {
				Login();
				response = Send(command);
			}
			if (!response.StartsWith(expected)) {
				throw new IOException(response);
			}
			return response;
		}

		private void Login() {
			string login = server.LoginPrefix + AppConfig.Instance.GetLogin() + server.LoginPostfix;
			string response = Send("AUTHINFO USER " + login);
			if (response.StartsWith("381")) {
				response = Send("AUTHINFO PASS " + AppConfig.Instance.GetPassword());
			}
			if (!response.StartsWith("281")) {
				throw new IOException(response);
			}
		}

		private string Send(string command) {
			byte[] bytes = Latin1.GetBytes(command + "\r\n");
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
			return ReadResponse();
		}

		private string ReadResponse() {
			return Latin1.GetString(ReadLine());
		}

		/// <summary>
		/// Reads one line without its line end and counts the bytes received.
		/// </summary>
		private byte[] ReadLine() {
			MemoryStream line = new MemoryStream();
			int b;
			while ((b = stream.ReadByte()) != '\n') {
				if (b == -1) {
					throw new IOException("Connection closed by " + server.Name);
				}
				line.WriteByte((byte)b);
			}
			if (server.Flatrate) {
				Interlocked.Add(ref bytesFlatrate, line.Length + 1);
			} else {
				Interlocked.Add(ref bytesNormal, line.Length + 1);
			}
			byte[] bytes = line.ToArray();
			int length = bytes.Length > 0 && bytes[bytes.Length - 1] == '\r' ? bytes.Length - 1 : bytes.Length;
			Array.Resize(ref bytes, length);
			return bytes;
		}
	}
}
