using System.Threading;

namespace NntpApp.nntp {

	/// <summary>
	/// Counts the bytes of all downloads and tells whether the user's speed limit
	/// (SpeedLimit.Enabled) is on.
	/// </summary>
	public class SpeedLimitController {

		public static readonly SpeedLimitController Instance = new SpeedLimitController();

		private long totalBytes;

		private SpeedLimitController() {
		}

		/// <summary>
		/// Decoded bytes downloaded since the start.
		/// </summary>
		public long GetTotalBytes() {
			return Interlocked.Read(ref totalBytes);
		}

		public bool IsEnabled() {
			return AppConfig.Instance.GetBool("SpeedLimit.Enabled", false);
		}

		internal void AddBytes(long bytes) {
			Interlocked.Add(ref totalBytes, bytes);
		}
	}
}
