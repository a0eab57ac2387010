using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {

	/// <summary>
	/// Asks the service for the account status every ten minutes, and at once after CheckNow, and
	/// keeps the answer. Until an answer has come, the account counts as not valid. Without an
	/// account, the status bar shows no account text.
	/// </summary>
	public class AccountStatusUpdater {

		public static readonly AccountStatusUpdater Instance = new AccountStatusUpdater();

		private static readonly XResource resources = new XResource("Error Diagnosis");

		private volatile bool answered;
		private volatile AccountStatusEnum status;
		private int loginInvalid;
		private AutoResetEvent checkNow = new AutoResetEvent(false);

		private AccountStatusUpdater() {
			ThreadUtil.StartThread("Account Status", delegate {
				while (true) {
					if (AppConfig.Instance.IsAccountConfigured()) {
						try {
							Update();
						} catch (Exception ex) {
							AppLog.Log(ex);
						}
					} else
						ZalraDorStatus.Instance.SetAccountStatus(null);
					checkNow.WaitOne(10 * 60 * 1000);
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
		/// Checks the account at once, e.g. after it has changed.
		/// </summary>
		public void CheckNow() {
			checkNow.Set();
		}

		/// <summary>
		/// True once after each check that found the login data invalid, unless the account has been
		/// removed since; the main window then shows InfoAccountInvalidForm.
		/// </summary>
		public bool TakeLoginInvalid() {
			return Interlocked.Exchange(ref loginInvalid, 0) == 1 && AppConfig.Instance.IsAccountConfigured();
		}

		/// <summary>
		/// Keeps an account status as if the service had answered it, and shows its text in the
		/// status bar.
		/// </summary>
		public void SetStatus(AccountStatusEnum status, bool canRename) {
			this.status = status;
			answered = true;
			Program.RenameAllowed = canRename;
			ZalraDorStatus.Instance.SetAccountStatus(resources.TranslateAppName(resources["accountstatus_" + status], false));
			if (status == AccountStatusEnum.InvalidName || status == AccountStatusEnum.NotExists || status == AccountStatusEnum.PasswordIncorrect)
				loginInvalid = 1;
		}

		private void Update() {
			long bytesLeft;
			bool canRename;
			AccountStatusEnum status;
			try {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Search)) {
					status = rpc.GetAccountStatus(out bytesLeft, out canRename);
				}
			} catch (RpcException e) {
				ZalraDorStatus.Instance.SetAccountStatus(e.Message);
				if (e.ErrorCode == RpcException.ErrLoginFailed)
					loginInvalid = 1;
				throw;
			}
			SetStatus(status, canRename);
		}
	}
}
