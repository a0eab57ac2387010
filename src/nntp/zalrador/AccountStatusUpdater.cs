using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {

	/// <summary>
	/// Asks the service for the account status every ten minutes and keeps the answer. Until an
	/// answer has come, the account counts as not valid.
	/// </summary>
	public class AccountStatusUpdater {

		public static readonly AccountStatusUpdater Instance = new AccountStatusUpdater();

		private volatile bool answered;
		private volatile AccountStatusEnum status;
		private long bytesLeft;
		private bool canRename;

		private AccountStatusUpdater() {
			ThreadUtil.StartThread("Account Status", delegate {
				while (true) {
					if (AppConfig.Instance.IsAccountConfigured()) {
						try {
							Update();
						} catch (Exception ex) {
							AppLog.Log(ex);
						}
					}
					Thread.Sleep(10 * 60 * 1000);
				}
			});
		}

		/// <summary>
		/// True unless the last answer was OK or DownloadLimit.
		/// </summary>
		public bool IsAccountDisabled {
			get { return !answered || (status != AccountStatusEnum.OK && status != AccountStatusEnum.DownloadLimit); }
		}

		public bool DownloadLimitReached {
			get { return answered && status == AccountStatusEnum.DownloadLimit; }
		}

		/// <summary>
		/// Keeps an account status as if the service had answered it.
		/// </summary>
		public void SetStatus(AccountStatusEnum status, long bytesLeft, bool canRename) {
			this.bytesLeft = bytesLeft;
			this.canRename = canRename;
			this.status = status;
			answered = true;
			Program.RenameAllowed = canRename;
		}

		private void Update() {
			long bytesLeft;
			bool canRename;
			AccountStatusEnum status;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Search)) {
				status = rpc.GetAccountStatus(out bytesLeft, out canRename);
			}
			SetStatus(status, bytesLeft, canRename);
		}
	}
}
