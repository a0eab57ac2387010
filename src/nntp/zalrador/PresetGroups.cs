/*
 * Fetches the preset newsgroups for the given category IDs over an anonymous edit connection and
 * converts each category's list into Newsgroup objects.
 */
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
	/// <summary>
	/// The server's preset newsgroups per preset category.
	/// </summary>
	public class PresetGroups {
		public static PresetGroups Instance = new PresetGroups();

		public Map<int, List<Newsgroup>> Get(List<int> categoryIDs, int maxNewsgroups) {
			Map<int, List<Newsgroup>> result = new Map<int, List<Newsgroup>>();
			using(RpcClient client = new RpcClient(RpcClient.ServerType.EditAnonymous)) {
				Map<int, List<ZalraDorGroup>> groups = client.GetPresetGroups(categoryIDs, maxNewsgroups);
				// Only categories the server answered for get a key. The connection is disposed
				// before the result returns, and also when an exception is thrown.
				foreach(int id in groups.Keys)
					result[id] = ZalraDorGroup.ToNewsgroup(groups[id]);
			}
			return result;
		}
	}
}
