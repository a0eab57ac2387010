// Stand-in for the news servers (NNTP, port 119).
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace ZalraDorStub
{
    /// <summary>
    /// Stands in for the news servers (port 119): GROUP and BODY for the part message IDs
    /// of the stub data, each part yEnc-encoded from its byte range of the data file.
    /// </summary>
    public class NntpService
    {
        private const int LineLength = 128;

        private static Encoding latin1 = Encoding.GetEncoding(28591);
        private static uint[] crcTable = MakeCrcTable();

        private StubData data;
        private Stream stream;
        private BufferedStream output;

        public NntpService(StubData data, NetworkStream stream)
        {
            this.data = data;
            this.stream = stream;
            this.output = new BufferedStream(stream);
        }

        public void Serve()
        {
            Send("200 ZalraDor stub news server ready");

            string line;
            while ((line = ReadLine()) != null)
            {
                string[] args = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string cmd = args.Length > 0 ? args[0].ToUpperInvariant() : "";
                string arg = args.Length > 1 ? args[1] : "";

                // Only QUIT, AUTHINFO, GROUP and BODY are handled here, so any other command, such
                // as ARTICLE, HEAD, STAT or LIST, gets 500 where a real news server would serve
                // it. AUTHINFO is refused with 481 whatever credentials are sent.
                if (cmd == "QUIT")
                {
                    Send("205 closing connection");
                    return;
                }
                else if (cmd == "AUTHINFO")
                    Send("481 authentication failed: the sign-in service is not available");
                else if (cmd == "GROUP")
                    Group(arg);
                else if (cmd == "BODY")
                    Body(arg);
                else
                    Send("500 command not recognized");
            }
        }

        private void Group(string name)
        {
            Group group = data.GetGroup(name);
            if (group == null)
            {
                Send("411 no such newsgroup");
                return;
            }

            int count = data.FilesOf(group).Sum(f => f.Parts.Count);
            Send("211 " + count + " " + (count > 0 ? 1 : 0) + " " + count + " " + group.Name);
        }

        private void Body(string id)
        {
            // The argument is always taken as a message-id. BODY with an article number or with no
            // argument, which a real server answers from the selected group, gets 430 here.
            string messageID = id.Trim('<', '>');
            DataFile file = data.Files.FirstOrDefault(f => f.Parts.Any(p => p.MessageID == messageID));
            if (file == null)
            {
                Send("430 no article with that message-id");
                return;
            }

            Part part = file.Parts.First(p => p.MessageID == messageID);
            Write("222 0 <" + messageID + ">");

            Write("=ybegin part=" + part.Num + " total=" + file.Parts.Count + " line=" + LineLength + " size=" + file.Content.Length + " name=" + file.Name);
            Write("=ypart begin=" + (part.Begin + 1) + " end=" + (part.Begin + part.Size));
            foreach (byte[] encoded in YEncode(file.Content, part.Begin, part.Size))
                WriteBytes(encoded);
            Write("=yend size=" + part.Size + " part=" + part.Num + " pcrc32=" + Crc32(file.Content, part.Begin, part.Size).ToString("x8"));
            Send(".");
        }

        /// <summary>
        /// yEnc lines: each byte plus 42; NUL, LF, CR and '=' are escaped as '=' and the byte
        /// plus 64, and so are TAB and space at the start or end of a line.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<byte[]> YEncode(byte[] content, int begin, int size)
        {
            MemoryStream line = new MemoryStream();

            for (int i = begin; i < begin + size; i++)
            {
                byte b = (byte)(content[i] + 42);
                bool edge = line.Length == 0 || line.Length >= LineLength - 1 || i == begin + size - 1;

                if (b == 0 || b == 10 || b == 13 || b == 61 || (edge && (b == 9 || b == 32)))
                {
                    line.WriteByte(61);
                    line.WriteByte((byte)(b + 64));
                }
                else
                    line.WriteByte(b);

                if (line.Length >= LineLength)
                {
                    yield return line.ToArray();
                    line.SetLength(0);
                }
            }

            if (line.Length > 0)
                yield return line.ToArray();
        }

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        private static uint Crc32(byte[] data, int offset, int length)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + length; i++)
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }

        private void Write(string line)
        {
            WriteBytes(latin1.GetBytes(line));
        }

        private void WriteBytes(byte[] line)
        {
            if (line.Length > 0 && line[0] == '.')
                output.WriteByte((byte)'.');
            output.Write(line, 0, line.Length);
            output.WriteByte(13);
            output.WriteByte(10);
        }

        private void Send(string line)
        {
            output.Write(latin1.GetBytes(line + "\r\n"), 0, line.Length + 2);
            output.Flush();
        }

        private string ReadLine()
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                if (b == '\n')
                    return sb.ToString().TrimEnd('\r');
                sb.Append((char)b);
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }
    }
}
