/*
 * Plays a generated one-second WAV file to its end, then closes the player. It also checks that a
 * missing file closes the player with its error flag set.
 */
using System;
using System.IO;
using System.Threading;
using NntpApp.nntp.audio;
using Xunit;

namespace NntpApp.Tests {
	public class SoundTests {
		[Fact]
		public void SoundPlaysToItsEndAndStopsWhenClosed() {
			string wav = Path.GetTempFileName();
			try {
				WriteWav(wav);
				SoundFileThread sound = new SoundFileThread(wav);
				// Playback must start within 3 seconds and end within 4.
				Assert.True(WaitFor(() => sound.Position > 0 && sound.Playing, 3000));
				Assert.True(WaitFor(() => !sound.Playing, 4000));
				// The one-second file ends at position 1000.
				Assert.Equal(1000, sound.Position);
				Assert.False(sound.Closed);
				// Setting Closed stops the player; after 700 ms the error flag must still be
				// clear.
				sound.Closed = true;
				Thread.Sleep(700);
				Assert.False(sound.Error);

				// A missing file makes the player close itself and set Error.
				SoundFileThread missing = new SoundFileThread(wav + ".none");
				Assert.True(WaitFor(() => missing.Closed, 5000));
				Assert.True(missing.Error);
			} finally {
				File.Delete(wav);
			}
		}

		/// <summary>
		/// Polls every 50 ms, ms / 50 times, and checks once more at the end: 3000 gives 60 polls.
		/// </summary>
		static bool WaitFor(Func<bool> condition, int ms) {
			for (int i = 0; i < ms / 50; i++) {
				if (condition())
					return true;
				Thread.Sleep(50);
			}
			return condition();
		}

		/// <summary>
		/// One second of 16-bit stereo at 8000 Hz: a byte rate of 32000.
		/// </summary>
		static void WriteWav(string path) {
			using (BinaryWriter w = new BinaryWriter(File.Create(path))) {
				// The RIFF size is 36 header bytes after it plus the 32000 data bytes.
				w.Write("RIFF".ToCharArray()); w.Write(36 + 32000); w.Write("WAVE".ToCharArray());
				w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)2);
				// A block align of 4 is 2 channels times 2 bytes per sample.
				w.Write(8000); w.Write(32000); w.Write((short)4); w.Write((short)16);
				// The data is 32000 zero bytes, which is one second of silence.
				w.Write("data".ToCharArray()); w.Write(32000); w.Write(new byte[32000]);
			}
		}
	}
}
