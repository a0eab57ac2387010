using System.Collections.Generic;

namespace NntpApp.nntp {

	/// <summary>
	/// A news server as the server_list call delivers it.
	/// </summary>
	public class NewsServer {

		public long ID;
		public string Name;
		public bool AccountTest;
		public bool LimitError;
		public bool LoginAvi;
		/// <summary>
		/// Put before and after the account login when logging in.
		/// </summary>
		public string LoginPrefix;
		public string LoginPostfix;
		public int Weight;
		/// <summary>
		/// Weight adjusted by the measured speed (NewsServerList).
		/// </summary>
		public int WeightSpeed;
		/// <summary>
		/// The server wants a GROUP command before articles are fetched.
		/// </summary>
		public bool SelectGroup;
		public bool Flatrate;
		public bool ClientHeaders;
		public bool ClientPosting;
		public bool UploadServer;
		public List<Address> Addresses = new List<Address>();
		/// <summary>
		/// Servers with the same first address and login share their connections.
		/// </summary>
		public string ConnectionID;

		public NewsServer() {
			UpdateConnectionID();
		}

		public void UpdateConnectionID() {
			string address = Addresses.Count > 0 ? Addresses[0].Host + ":" + Addresses[0].Port : "";
			ConnectionID = address + "|" + LoginPrefix + "|" + LoginPostfix;
		}

		public class Address {
			public string Host;
			public int Port;

			public Address(string host, int port) {
				Host = host;
				Port = port;
			}
		}
	}
}
