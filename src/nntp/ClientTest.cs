using NntpApp.nntp.zalrador;

namespace NntpApp.nntp
{
	/// <summary>
	/// Debug switches that replace parts of the server's account status; all off.
	/// </summary>
	public class ClientTest
	{
		public static readonly ClientTest Instance = new ClientTest();

		public bool TestAccountStatus;
		public AccountStatusEnum AccountStatus;
		public bool TestNoFlatrate;
		public bool TestNoAdmin;
		public bool TestFreezoneAdmin;
		public bool TestNoRename;

		private ClientTest() {
		}
	}
}
