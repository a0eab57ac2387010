using System;
using System.Collections.Generic;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.nntp {

	/// <summary>
	/// The news servers from the service's server_list, which of them are enabled, and the bytes
	/// and speed measured for each.
	/// </summary>
	public class NewsServerList {

		public static readonly NewsServerList Instance = new NewsServerList();

		private readonly object loadLock = new object();
		private List<NewsServer> list;
		private double adjustSpeedParam = 1.0;
		private HashSet<long> disabled = new HashSet<long>();
		private Dictionary<long, long> downloaded = new Dictionary<long, long>();
		private Dictionary<long, double> speeds = new Dictionary<long, double>();

		private NewsServerList() {
		}

		/// <summary>
		/// Share (0..1) of a server's weight that follows its measured speed.
		/// </summary>
		public double AdjustSpeedParam {
			get { return adjustSpeedParam; }
		}

		/// <summary>
		/// The servers; loads them first when not loaded yet or when forceReload is set.
		/// </summary>
		public List<NewsServer> GetList(bool forceReload, bool onlyEnabled) {
			lock (loadLock) {
				if (forceReload || list == null) {
					Load();
				}
			}
			List<NewsServer> result = GetListNoWait();
			if (onlyEnabled) {
				result.RemoveAll(server => !IsEnabled(server.ID));
			}
			return result;
		}

		/// <summary>
		/// The servers loaded so far, empty before the first load.
		/// </summary>
		public List<NewsServer> GetListNoWait() {
			List<NewsServer> current = list;
			return current == null ? new List<NewsServer>() : new List<NewsServer>(current);
		}

		public void ForceReload() {
			ThreadUtil.StartThread("Server List", delegate {
				try {
					lock (loadLock) {
						Load();
					}
				} catch (Exception e) {
					AppLog.Log(e);
				}
			});
		}

		public bool IsEnabled(long serverID) {
			lock (disabled) {
				return !disabled.Contains(serverID);
			}
		}

		public void SetEnabled(long serverID, bool enabled) {
			lock (disabled) {
				if (enabled) {
					disabled.Remove(serverID);
				} else {
					disabled.Add(serverID);
				}
			}
		}

		/// <summary>
		/// Bytes per second, averaged over the articles received.
		/// </summary>
		public double GetSpeed(long serverID) {
			lock (speeds) {
				double speed;
				speeds.TryGetValue(serverID, out speed);
				return speed;
			}
		}

		public long GetDownloadedBytes(long serverID) {
			lock (speeds) {
				long bytes;
				downloaded.TryGetValue(serverID, out bytes);
				return bytes;
			}
		}

		public void ResetDownloaded() {
			lock (speeds) {
				downloaded.Clear();
			}
		}

		/// <summary>
		/// Counts bytes received from a server in the given time and updates its speed.
		/// </summary>
		internal void AddDownloaded(long serverID, long bytes, double seconds) {
			lock (speeds) {
				long total;
				downloaded.TryGetValue(serverID, out total);
				downloaded[serverID] = total + bytes;
				if (seconds > 0) {
					double speed;
					double rate = bytes / seconds;
					speeds[serverID] = speeds.TryGetValue(serverID, out speed) ? speed * 0.8 + rate * 0.2 : rate;
				}
			}
			UpdateWeightSpeed(list);
		}

		private void Load() {
			int speedParam;
			List<NewsServer> servers;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.DNS)) {
				servers = rpc.GetServerList(out speedParam);
			}
			adjustSpeedParam = speedParam / 100.0;
			UpdateWeightSpeed(servers);
			list = servers;
		}

		/// <summary>
		/// WeightSpeed is the weight with the AdjustSpeedParam share of it scaled by the server's
		/// speed relative to the fastest server.
		/// </summary>
		private void UpdateWeightSpeed(List<NewsServer> servers) {
			if (servers == null) {
				return;
			}
			double max = 0;
			foreach (NewsServer server in servers) {
				max = Math.Max(max, GetSpeed(server.ID));
			}
			foreach (NewsServer server in servers) {
				double factor = max > 0 ? 1 - adjustSpeedParam + adjustSpeedParam * GetSpeed(server.ID) / max : 1;
				server.WeightSpeed = (int)Math.Round(server.Weight * factor);
			}
		}
	}
}
