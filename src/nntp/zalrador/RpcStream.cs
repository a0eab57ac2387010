/*
 * Encodes values into a send buffer and decodes them from incoming frames. Each Send call appends
 * raw big-endian bytes to pending. Seal wraps whatever is pending into one frame in output, and
 * only Flush writes output to the stream, so a caller must Flush before waiting for a reply. Get
 * calls go through Read, which takes bytes from the current frame and pulls the next one through
 * NextFrame when it is used up, so a value may span frames. EndOfMethodCall seals the request,
 * advances the call number and drops any unread rest of the current frame.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace NntpApp.nntp.zalrador
{
    // ***************************************************************************************
    /// <summary>
    /// Typed values over a stream, in frames: Byte call number, Byte kind (0 plain, 1 gzip),
    /// Int length, payload. Numbers are big-endian. EndOfMethodCall starts the next call number;
    /// frames of an earlier call that are still unread are skipped.
    /// </summary>
    public class RpcStream
    {
        private const int FramePlain = 0;
        private const int FrameGZip = 1;

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private Stream stream;
        /// <summary>
        /// Stamped into every sealed frame and compared with every received one. As a byte, it
        /// wraps from 255 back to 0.
        /// </summary>
        private byte callNum;
        /// <summary>
        /// Applies only to frames sealed while it is set; EndOfMethodCall resets it to false.
        /// </summary>
        private bool compress;

        /// <summary>
        /// Values of the frame being built; Seal empties it.
        /// </summary>
        private MemoryStream pending = new MemoryStream();
        /// <summary>
        /// Sealed frames waiting for Flush.
        /// </summary>
        private MemoryStream output = new MemoryStream();

        /// <summary>
        /// Payload of the frame being read, already decompressed, with framePos as the next unread
        /// byte. When framePos reaches its length, the next Read fetches a frame.
        /// </summary>
        private byte[] frame = new byte[0];
        private int framePos;

        // ***************************************************************************************
        public RpcStream(Stream stream)
        {
            this.stream = stream;
        }

        // ***************************************************************************************
        public bool EnableGZipCompression
        {
            get { return compress; }
            set
            {
                // Sealing before the switch keeps bytes sent under the old setting in a frame of
                // the old kind, so one frame never mixes plain and compressed data.
                if (value != compress)
                {
                    Seal();
                    compress = value;
                }
            }
        }

        // ***************************************************************************************
        public void EndOfMethodCall()
        {
            Seal();
            callNum++;
            compress = false;
            // Discarding the rest of the frame keeps leftover reply bytes from being read as part
            // of the next call's answer.
            frame = new byte[0];
            framePos = 0;
        }

        // ***************************************************************************************
        public void Flush()
        {
            // Seals first so that values sent since the last frame are not left behind in pending.
            Seal();
            if (output.Length > 0)
            {
                // GetBuffer avoids a copy; only the first Length bytes are valid, so the count
                // bounds the write.
                stream.Write(output.GetBuffer(), 0, (int)output.Length);
                output.SetLength(0);
            }
            stream.Flush();
        }

        // ***************************************************************************************
        public void Close()
        {
            stream.Close();
        }

        // ┌──────────┬──────┐
        #region ──┤ Values ├──
        // └──────────┴──────┘

        // ***************************************************************************************
        public void SendBool(bool b)
        {
            pending.WriteByte(b ? (byte)1 : (byte)0);
        }

        // ***************************************************************************************
        public bool GetBool()
        {
            return Read(1)[0] != 0;
        }

        // ***************************************************************************************
        public void SendWord(int w)
        {
            SendNumber(w, 2);
        }

        // ***************************************************************************************
        public int GetWord()
        {
            // A word comes back unsigned, from 0 to 65535, because GetNumber fills a long;
            // SendWord(-1) reads back as 65535.
            return (int)GetNumber(2);
        }

        // ***************************************************************************************
        public void SendInt(int i)
        {
            SendNumber(i, 4);
        }

        // ***************************************************************************************
        public int GetInt()
        {
            // The cast restores the sign: FF FF FF FF is 4294967295 as a long and -1 as an int.
            return (int)GetNumber(4);
        }

        // ***************************************************************************************
        public void SendLong(long l)
        {
            SendNumber(l, 8);
        }

        // ***************************************************************************************
        public long GetLong()
        {
            return GetNumber(8);
        }

        // ***************************************************************************************
        public void SendDate(DateTime date)
        {
            // Measured in UTC, so the sender's time zone does not change the value; the cast cuts
            // off fractions of a millisecond.
            SendLong((long)(date.ToUniversalTime() - Epoch).TotalMilliseconds);
        }

        // ***************************************************************************************
        public DateTime GetDate()
        {
            // The result is converted to this machine's local time zone.
            return Epoch.AddMilliseconds(GetLong()).ToLocalTime();
        }

        // ***************************************************************************************
        public void SendString(string s)
        {
            // A length of -1 marks null, so GetString can tell null apart from an empty string,
            // which is sent with length 0.
            if (s == null)
                SendInt(-1);
            else
                SendBytes(Encoding.UTF8.GetBytes(s));
        }

        // ***************************************************************************************
        public string GetString()
        {
            int len = GetInt();
            if (len < 0)
                return null;

            return Encoding.UTF8.GetString(Read(len));
        }

        // ***************************************************************************************
        public void SendStringA(string s)
        {
            if (s == null)
            {
                SendInt(-1);
                return;
            }

            // Each char is cut to its low byte, so the length prefix counts chars, which here
            // equals bytes.
            byte[] data = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
                data[i] = (byte)s[i];
            SendBytes(data);
        }

        // ***************************************************************************************
        public string GetStringA()
        {
            int len = GetInt();
            if (len < 0)
                return null;

            byte[] data = Read(len);
            char[] chars = new char[len];
            // Each byte becomes the char with the same code, the inverse of SendStringA for chars
            // up to 255.
            for (int i = 0; i < len; i++)
                chars[i] = (char)data[i];
            return new string(chars);
        }

        // ***************************************************************************************
        public void SendByteArray(byte[] data, int offset, int length)
        {
            // Sends a slice of the array; the length prefix is the slice length, not the array
            // length.
            SendInt(length);
            pending.Write(data, offset, length);
        }

        // ***************************************************************************************
        public byte[] GetByteArray(int maxLen)
        {
            int len = GetInt();
            // The bound is checked before Read allocates, so an oversized length throws instead of
            // allocating. A negative length, including the null marker -1, throws here too.
            if (len < 0 || len > maxLen)
                throw new IOException("rpc: byte array of " + len + " bytes, at most " + maxLen + " allowed");

            return Read(len);
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌──────────┬──────┐
        #region ──┤ Framing ├──
        // └──────────┴──────┘

        // ***************************************************************************************
        private void SendBytes(byte[] data)
        {
            SendInt(data.Length);
            pending.Write(data, 0, data.Length);
        }

        // ***************************************************************************************
        private void SendNumber(long value, int size)
        {
            // Writes the highest byte first: SendInt(258) writes 00 00 01 02. A value wider than
            // size keeps only its low bytes.
            for (int i = size - 1; i >= 0; i--)
                pending.WriteByte((byte)(value >> (8 * i)));
        }

        // ***************************************************************************************
        private long GetNumber(int size)
        {
            byte[] data = Read(size);
            long value = 0;

            // Shifts each byte in from the right, so 00 00 01 02 gives 258.
            for (int i = 0; i < size; i++)
                value = (value << 8) | data[i];

            return value;
        }

        // ***************************************************************************************
        private void Seal()
        {
            // No pending values means no frame, so sealing twice in a row, or a call with no
            // arguments, adds nothing to output.
            if (pending.Length == 0)
                return;

            byte[] payload = pending.ToArray();
            pending.SetLength(0);

            if (compress)
            {
                MemoryStream gz = new MemoryStream();
                // leaveOpen is true so that disposing the GZipStream, which writes the gzip
                // trailer, does not close gz before ToArray.
                using (GZipStream zip = new GZipStream(gz, CompressionMode.Compress, true))
                    zip.Write(payload, 0, payload.Length);
                payload = gz.ToArray();
            }

            // The header is 6 bytes: call number, kind, then the payload length in four bytes,
            // highest first; a 300-byte payload gives 00 00 01 2C.
            output.WriteByte(callNum);
            output.WriteByte(compress ? (byte)FrameGZip : (byte)FramePlain);
            for (int i = 3; i >= 0; i--)
                output.WriteByte((byte)(payload.Length >> (8 * i)));
            output.Write(payload, 0, payload.Length);
        }

        // ***************************************************************************************
        private byte[] Read(int len)
        {
            byte[] data = new byte[len];
            int done = 0;

            while (done < len)
            {
                // A frame can end in the middle of a value, so the loop continues into the next
                // frame until len bytes are copied. Read(0) returns an empty array without
                // fetching a frame.
                if (framePos == frame.Length)
                    NextFrame();

                int n = Math.Min(len - done, frame.Length - framePos);
                Array.Copy(frame, framePos, data, done, n);
                framePos += n;
                done += n;
            }

            return data;
        }

        // ***************************************************************************************
        private void NextFrame()
        {
            while (true)
            {
                byte[] head = ReadFully(6);
                // Bytes 2 to 5 hold the length. A top byte of 128 or more makes the int negative,
                // which is rejected.
                int len = (head[2] << 24) | (head[3] << 16) | (head[4] << 8) | head[5];
                if (len < 0)
                    throw new IOException("rpc: bad frame length " + len);

                byte[] payload = ReadFully(len);
                // The payload is read even for frames of another call, so the stream stays aligned
                // on the next header; the frame is then dropped.
                if (head[0] != callNum)
                    continue;

                // Any kind other than FrameGZip is taken as plain.
                if (head[1] == FrameGZip)
                {
                    MemoryStream plain = new MemoryStream();
                    using (GZipStream zip = new GZipStream(new MemoryStream(payload), CompressionMode.Decompress))
                        zip.CopyTo(plain);
                    payload = plain.ToArray();
                }

                frame = payload;
                framePos = 0;
                return;
            }
        }

        // ***************************************************************************************
        private byte[] ReadFully(int len)
        {
            byte[] data = new byte[len];
            int done = 0;

            while (done < len)
            {
                int n = stream.Read(data, done, len - done);
                // A read of zero bytes means the peer closed the stream before the whole header or
                // payload arrived.
                if (n <= 0)
                    throw new EndOfStreamException("rpc: connection closed");
                done += n;
            }

            return data;
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
    }
}
