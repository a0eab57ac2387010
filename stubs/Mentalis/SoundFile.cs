// Stand-in for the Windows-only Mentalis.org sound device library (Org.Mentalis.Multimedia.SoundFile): it makes no sound, it only keeps time.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Org.Mentalis.Multimedia {

	/// <summary>
	/// Plays a sound file by letting Position run with time up to the file's length in ms: the
	/// length a WAV header gives, else the file size.
	/// </summary>
	public class SoundFile : IDisposable {

		private int length;
		private Stopwatch clock = new Stopwatch();
		private bool playing;
		private bool paused;

		public SoundFile(string file) {
			FileInfo info = new FileInfo(file);
			if (!info.Exists || info.Length == 0) {
				throw new FileNotFoundException("Sound file missing or empty", file);
			}
			length = (int)Math.Min(int.MaxValue, ReadWaveLength(file) ?? info.Length);
		}

		public void Play() {
			playing = true;
			paused = false;
			clock.Start();
		}

		public void Stop() {
			playing = false;
			paused = false;
			clock.Reset();
		}

		public void Close() {
			Stop();
		}

		public void Dispose() {
			Close();
		}

		public bool Paused {
			get { return paused; }
			set {
				paused = value;
				if (paused) {
					clock.Stop();
				} else if (playing) {
					clock.Start();
				}
			}
		}

		/// <summary>
		/// Milliseconds played.
		/// </summary>
		public int Position {
			get { return (int)Math.Min(length, clock.ElapsedMilliseconds); }
		}

		public StatusInfo Status {
			get {
				if (!playing || Position >= length) {
					return StatusInfo.Stopped;
				}
				return paused ? StatusInfo.Paused : StatusInfo.Playing;
			}
		}

		/// <summary>
		/// Length in ms from the fmt and data chunks of a RIFF/WAVE file, null for other files.
		/// </summary>
		private static long? ReadWaveLength(string file) {
			using (BinaryReader reader = new BinaryReader(File.OpenRead(file))) {
				Stream s = reader.BaseStream;
				if (s.Length < 12 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") {
					return null;
				}
				reader.ReadInt32();
				if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE") {
					return null;
				}
				long byteRate = 0;
				while (s.Position + 8 <= s.Length) {
					string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
					long size = reader.ReadUInt32();
					long next = s.Position + size + (size & 1);
					if (id == "fmt " && size >= 12) {
						reader.ReadInt64();
						byteRate = reader.ReadUInt32();
					} else if (id == "data" && byteRate > 0) {
						return size * 1000 / byteRate;
					}
					s.Position = next;
				}
				return null;
			}
		}
	}
}
