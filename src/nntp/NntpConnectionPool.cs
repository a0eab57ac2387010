using System.Collections.Generic;

namespace NntpApp.nntp {

	/// <summary>
	/// Keeps count of the open and busy NNTP connections of each news server connection.
	/// </summary>
	public class NntpConnectionPool {

		public static readonly NntpConnectionPool Instance = new NntpConnectionPool();

		/// <summary>
		/// Keyed by ConnectionID, so servers with the same ID share one count. The dictionary is
		/// also the lock.
		/// </summary>
		private Dictionary<string, Statistics> statistics = new Dictionary<string, Statistics>();

		private NntpConnectionPool() {
		}

		public Statistics GetStatistics(NewsServer server) {
			lock (statistics) {
				Statistics stat = Get(server);
				// Returns a copy, so the caller's values do not change with later calls.
				return new Statistics { ActiveConnections = stat.ActiveConnections, AllConnections = stat.AllConnections };
			}
		}

		internal void Opened(NewsServer server) {
			lock (statistics) {
				Get(server).AllConnections++;
			}
		}

		internal void Closed(NewsServer server) {
			lock (statistics) {
				Get(server).AllConnections--;
			}
		}

		internal void SetActive(NewsServer server, bool active) {
			lock (statistics) {
				Get(server).ActiveConnections += active ? 1 : -1;
			}
		}

		/// <summary>
		/// The caller must hold the lock. Creates a zeroed entry on first use.
		/// </summary>
		private Statistics Get(NewsServer server) {
			Statistics stat;
			if (!statistics.TryGetValue(server.ConnectionID, out stat)) {
				stat = new Statistics();
				statistics[server.ConnectionID] = stat;
			}
			return stat;
		}

		public class Statistics {
			public int ActiveConnections;
			public int AllConnections;
		}
	}
}
