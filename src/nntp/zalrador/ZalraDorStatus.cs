/*
 * Samples download counters once a second and builds a fresh snapshot of speed, colour, time left,
 * progress percent and account text for the status bar. The singleton's constructor runs one
 * update at once, then starts a thread that calls Update every second without end. Update keeps
 * the previous counters and time in fields to compute deltas. It publishes by replacing the
 * statistics reference at the end, so GetStatistics returns the latest whole snapshot rather than
 * one being filled. SetAccountStatus stores text that the next update copies in.
 */
using System;
using System.Threading;

using NntpApp.util;
using NntpApp.nntp.proxy;

namespace NntpApp.nntp.zalrador {

	/// <summary>
	/// This class calculates current speed statistics.
	/// </summary>
	public class ZalraDorStatus {


		// resources comes first: static fields start in this order, and the constructor reads it.
		private static readonly XResource resources = new XResource("StatusBar");

		public static readonly ZalraDorStatus Instance = new ZalraDorStatus();


		private Statistics statistics = new Statistics();
		private long lastBytesNormal;
		private long lastBytesFlat;
		private long oldBytes;
		private DateTime oldTime = DateTime.Now;
		private double lastSpeed;
		private double avgSpeed;
		private string accountStatus;

		private long windowBytesStarted;
		private long windowBytesFinished;
		private int windowPercent = -1;

		private ZalraDorStatus() {
			try {
				Update();
			} catch (Exception ex) {
				AppLog.Log(ex);
			}
			// Each exception is logged and swallowed inside the loop, so one failed update does
			// not stop later ones.
			ThreadUtil.StartThread("Status", delegate {
				while (true) {
					Thread.Sleep(1000);
					try {
						Update();
					} catch (Exception ex) {
						AppLog.Log(ex);
					}
				}
			});
		}

		/// <summary>
		/// Has no body; calling it through Instance forces the static fields, and with them the
		/// constructor and its thread, to be initialized.
		/// </summary>
		public void Init() {
		}

		private void Update() {
			Statistics stat = new Statistics();

			// Calculate speed

			long bytesNormal = NntpProtocol.GetBytesReceived(true, false);
			long bytesFlat = NntpProtocol.GetBytesReceived(false, true);
			long diffNormal = bytesNormal - lastBytesNormal;
			long diffFlat = bytesFlat - lastBytesFlat;
			double ratio = 0;
			if (diffFlat + diffNormal > 0) {
				// Share of flat-rate bytes since the last sample, e.g. 300 flat and 700 normal
				// bytes give 0.3; with no new bytes it stays 0.
				ratio = (double)diffFlat / (diffFlat + diffNormal);
			}
			stat.FlatrateRatio = ratio;
			lastBytesNormal = bytesNormal;
			lastBytesFlat = bytesFlat;

			long bytes = SpeedLimitController.Instance.GetTotalBytes();
			stat.BytesReceived = bytes;
			int recvBytes = (int)(bytes - oldBytes);
			oldBytes = bytes;

			DateTime now = DateTime.Now;
			double d = (now - oldTime).TotalSeconds;
			double speed = 0;
			if (d >= 0.01) {
				if (recvBytes <= 0) {
					speed = 0;
				} else {
					// Averages with the previous sample to smooth jumps: a previous speed of 1000
					// and 3000 bytes in 1 s give 2000. No new bytes drop the speed straight to 0,
					// and intervals under 0.01 s also yield 0.
					speed = (lastSpeed + recvBytes / d) / 2;
				}
			}

			lastSpeed = speed;
			if (AppEvents.IsPaused) {
				stat.SpeedText = resources["pause"];
			} else {
				// Speed is in bytes per second, and 125 bytes make one kbit: 250000 B/s shows as
				// "2000 kbit/s (250 kbyte/s)".
				stat.SpeedText = ((int)(speed / 125.0))
							+ " kbit/s (" + ((int)(speed / 1000.0)) + " kbyte/s)";
			}
			oldTime = now;

			// The first matching case wins, so pause outranks the speed limiter, which outranks
			// the flat-rate checks.
			stat.SpeedColor = XColor.Black;
			if (AppEvents.IsPaused) {
				stat.SpeedColor = XColor.DarkBlue;
			} else if (SpeedLimitController.Instance.IsEnabled()) {
				stat.SpeedColor = XColor.DarkRed;
			} else if (speed > 5000 && ratio >= 0.25) {
				stat.SpeedColor = XColor.DarkGreen;
			} else if (speed <= 5000 && AppConfig.Instance.GetFlatrateActivated()) {
				stat.SpeedColor = XColor.DarkGreen;
			}

			// Calculate estimated time left

			long sizeLeft = DownloadProgress.GetSizeLeft();
			if (sizeLeft < 0) {
				sizeLeft = 0;
			}
			stat.SizeLeft = sizeLeft;

			// The average and the estimate only change above 1500 B/s; otherwise TimeLeftText
			// stays null in the new snapshot. With alpha 0.1, an average of 0 and a speed of 10000
			// give 1000, so 7,200,000 bytes left make 7200 s, shown in hours.
			if (speed > 1500) {
				const double alpha = 0.1;
				avgSpeed = (1.0 - alpha) * avgSpeed + speed * alpha;
				int timeLeft = (int)((1 / avgSpeed) * sizeLeft);
				if (timeLeft <= 0) {
					stat.TimeLeftText = null;
				} else if (timeLeft < 60) {
					stat.TimeLeftText = Plural(timeLeft, "time_sec", "time_secs");
				} else if (timeLeft < 3600) {
					stat.TimeLeftText = Plural(timeLeft / 60, "time_min", "time_mins");
				} else {
					string unitMin = resources["time_min_short"];
					// Minutes are the remainder within the hour: 5000 s give 1 hour and 23
					// minutes.
					stat.TimeLeftText = Plural(timeLeft / 3600, "time_hour", "time_hours")
											+ ", " + (timeLeft / 60 % 60) + " " + unitMin;
				}
			}

			stat.Speed = speed;
			stat.ProgressPercent = GetProgressPercent(stat);

			stat.AccountStatus = accountStatus;

			statistics = stat;
		}

		/// <summary>
		/// Set download account status message, which is appended to status bar message.
		/// </summary>
		public void SetAccountStatus(string accountStatus) {
			this.accountStatus = accountStatus;
		}

		public Statistics GetStatistics() {
			return statistics;
		}

		private static string Plural(int num, string single, string multi) {
			return "" + num + " " + resources.GetString(num == 1 ? single : multi);
		}

		/// <summary>
		/// Get progress percent of active download.
		/// </summary>
		/// <returns>Progress percent for download, or -1, if there is no progress percent for current state.</returns>
		private int GetProgressPercent(Statistics stats) {
			// The window start only moves backward through Math.Min. While no percent is shown and
			// at most 10,000,000 bytes are left, it is reset to the current count. With a start of
			// 0, 500 received and 1500 left, the end is 2000 and the result is 25. Results are
			// clamped to 0–99, 0 becomes -1, and windowPercent keeps the result to pick the branch
			// on the next call.
			int percent;
			long sizeLeft = stats.SizeLeft;
			long received = stats.BytesReceived;
			if (AppEvents.IsPaused || stats.Speed <= 0) {
				percent = -1;
			} else if (sizeLeft <= 10000000 && windowPercent == -1) {
				percent = -1;
                windowBytesStarted = received;
                windowBytesFinished = received + sizeLeft;
            } else {
                if (sizeLeft <= 0) {
                    percent = -1;
                    windowBytesStarted = received;
                    windowBytesFinished = received;
				} else {
                    windowBytesStarted = Math.Min(windowBytesStarted, received);
                    windowBytesFinished = received + sizeLeft;
                    if (windowBytesFinished > windowBytesStarted) {
                        percent = (int)Math.Round((received - windowBytesStarted) * 100.0
                            / (windowBytesFinished - windowBytesStarted));
						percent = Math.Max(0, percent);
						percent = Math.Min(99, percent);
					} else {
						percent = -1;
					}
				}
			}
			if (percent == 0) {
				percent = -1;
			}

			if (percent != windowPercent) {
				windowPercent = percent;
			}
			return percent;
		}

		/// <summary>
		/// Contains speed statistics for selected moment.
		/// </summary>
		public class Statistics {
			public double FlatrateRatio;
			public long BytesReceived;
			public long SizeLeft;
			public XColor SpeedColor = XColor.Black;
			public double Speed;
			public string SpeedText;
			public int ProgressPercent = -1;
			public string TimeLeftText;
			public string AccountStatus;
		}
	}
}
