/*
 * Runs a sequence of connectivity and account checks on a background thread and reports each
 * result as a typed message through OnMessage. Start spawns the thread that executes Run. Run
 * checks the configuration, then TCP reachability of three hosts, a newer-version lookup, the
 * account status and finally an NNTP group selection. A failed required connection or a non-OK
 * account ends the run early. Cancel only sets a flag polled between steps, so a step already
 * running still finishes. Handlers of both events run on the worker thread.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp.proxy;
using NntpApp.nntp.update;

namespace NntpApp.nntp.zalrador {
    /// <summary>
    /// One diagnostic line: its severity and its localized, ready-to-show text.
    /// </summary>
    public class ErrorDiagnosisMessage {

        public ErrorType ErrorType;
        public string Text;

        public ErrorDiagnosisMessage() {
        }

    }

    public class ErrorDiagnosis {

        private static XResource resources = new XResource("Error Diagnosis");

        public delegate void MessageDlg(ErrorDiagnosisMessage msg);
        public delegate void FinishedDlg();

        private MessageDlg onMessage;
        private FinishedDlg finished;

        /// <summary>
        /// The accessors lock on the instance, so subscribing or unsubscribing from several threads
        /// does not lose handlers.
        /// </summary>
        public event MessageDlg OnMessage {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                onMessage += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                onMessage -= value;
            }
        }

        public event FinishedDlg Finished {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                finished += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                finished -= value;
            }
        }

        /// <summary>
        /// Set by Cancel on any thread and read by the worker; volatile makes the worker see the
        /// change without further locking.
        /// </summary>
        private volatile bool cancel;

        public ErrorDiagnosis() {
        }

        public void Start() {
            ThreadUtil.StartThread("ErrorDiagnosis", 
                new ThreadStart(this.Run));
        }

        public void Cancel() {
            cancel = true;
        }

        /// <summary>
        /// Any exception thrown by a step becomes one Error message. The finally block raises
        /// Finished after a normal end, an early return or an exception, but not after Cancel.
        /// Exceptions from its handlers are swallowed so the thread ends quietly.
        /// </summary>
        private void Run() {
            try {
                try {
                    if (cancel) {
                        return;
                    }
                    TestConfig();
                    if (cancel) {
                        return;
                    }
                    if (!TestConnection("search.zalrador.de", 443)) {
                        return; // connection required
                    }
                    if (cancel) {
                        return;
                    }
                    if (!TestConnection("news.zalrador.de", 119)) {
                        return; // connection required
                    }
                    if (cancel) {
                        return;
                    }
                    // The result of this check is ignored: a failure only adds an Error message
                    // and the run continues.
                    TestConnection("www.zalrador.com", 80);
                    if (cancel) {
                        return;
                    }
                    TestBetaVersion();
                    if (cancel) {
                        return;
                    }
                    // Only AccountStatusEnum.OK lets the run go on to the NNTP test.
                    if (!TestAccountStatus()) {
                        return;
                    }
                    if (cancel) {
                        return;
                    }
                    TestNntp();
                    // TestNntp catches its own errors, so this closing message is added even when
                    // the NNTP check reported an error.
                    AddMsg(ErrorType.Success, resources["finished"]);
                } catch (Exception e) {
                    AddMsg(ErrorType.Error, e.ToString());
                }
            } finally {
                if (!cancel && finished != null) {
                    try {
                        finished();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Opens a socket, passing 5 as the last SocketFactory argument, then closes it at once;
        /// reaching the host is the whole test. Any exception becomes an Error message with server,
        /// port and exception text, with "$" in the template turned into line breaks.
        /// </summary>
        private bool TestConnection(string server, int port) {
            try {
                Socket s = SocketFactory.Instance.Connect(server, port, false, 5);
                s.GetStream().Close();
                s.Close();
                AddMsg(ErrorType.Success, resources["success_connectiontest", server, port]);
                return true;
            } catch (Exception e) {
                AddMsg(ErrorType.Error, resources["error_connectiontest", server, port, e.Message].Replace("$", "\n"));
                return false;
            }
        }

        /// <summary>
        /// OK maps to Success, DownloadLimit to Warning and every other status to Error. The
        /// resource key is "accountstatus_" plus the enum name, e.g. "accountstatus_DownloadLimit".
        /// Returns true only for OK.
        /// </summary>
        private bool TestAccountStatus() {
            try {
                using (RpcClient rpc = new RpcClient()) {
                    long remainingMB;
                    bool paidCustomer;
                    AccountStatusEnum accountStatus = rpc.GetAccountStatus(out remainingMB, out paidCustomer);
                    ErrorType errorType = ErrorType.Error;
                    if (accountStatus == AccountStatusEnum.OK) {
                        errorType = ErrorType.Success;
                    } else if (accountStatus == AccountStatusEnum.DownloadLimit) {
                        errorType = ErrorType.Warning;
                    }
                    AddMsg(errorType, resources.TranslateAppName(resources["accountstatus_" + accountStatus.ToString()], false));
                    return accountStatus == AccountStatusEnum.OK;
                }
            } catch (Exception e) {
                AddMsg(ErrorType.Error, resources.TranslateAppName(resources["error_accountstatus", e.Message], false));
                return false;
            }
        }

        /// <summary>
        /// With no configured server nothing is reported. Success is reported only if building the
        /// protocol object and selecting the test group throw nothing.
        /// </summary>
        private void TestNntp() {
            try {
                NewsServer nntpServer = GetTestServer();
                if (nntpServer != null) {
                    using (NntpProtocol nntp = new NntpProtocol(nntpServer)) {
                        nntp.SelectGroup("alt.binaries.test", true);
                    }
                    AddMsg(ErrorType.Success, resources["nntp_success"]);
                }
            } catch (Exception e) {
                AddMsg(ErrorType.Error, resources["nntp_error", e.Message]);
            }
        }

        /// <summary>
        /// Prefers the first server that sends client headers and is not an upload server,
        /// otherwise the first in the list; an empty list gives null.
        /// </summary>
        private NewsServer GetTestServer() {
            List<NewsServer> servers = NewsServerList.Instance.GetList(false, false);
            if (servers.Count == 0) {
                return null;
            }
            foreach (NewsServer server in servers) {
                if (server.ClientHeaders && !server.UploadServer) {
                    return server;
                }
            }
            return servers[0];
        }

        /// <summary>
        /// Nothing is reported when no newer version exists. A newer beta gives Info, any other
        /// newer release a Warning. Errors here are only logged and never shown to the user.
        /// </summary>
        private void TestBetaVersion() {
            try {
                using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Update)) {
                    UpdateVersionInfo newVersion = rpc.UpdateCheck(UpdateCheckMode.UserRequest);
                    if (newVersion != null && newVersion.IsNewerThanCurrentVersion) {
                        if (newVersion.ReleaseType == ReleaseType.Beta) {
                            AddMsg(ErrorType.Info, resources.TranslateAppName(resources["new_version_beta", newVersion.Version], false));
                        } else {
                            AddMsg(ErrorType.Warning, resources.TranslateAppName(resources["new_version", newVersion.Version], false));
                        }
                    }
                }
            } catch (Exception e) {
                AppLog.Log(e);
            }
        }

        /// <summary>
        /// Reports settings as Info messages: a proxy in use (with its server), the paused state,
        /// an enabled speed limit, 8 or more NNTP connections, and an activated flatrate. An extra
        /// flatrate message follows when the flatrate is not optional.
        /// </summary>
        private void TestConfig() {
            if (AppConfig.Instance.ProxyConfig.ProxyType != ProxyType.NoProxy) {
                AddMsg(ErrorType.Info, resources["info_proxyserver", AppConfig.Instance.ProxyConfig.ProxyServer]);
            }
            if (AppEvents.IsPaused) {
                AddMsg(ErrorType.Info, resources["info_pause"]);
            }
            if (AppConfig.Instance.GetBool("SpeedLimit.Enabled", false)) {
                AddMsg(ErrorType.Info, resources["info_speedlimit"]);
            }
            if (AppConfig.Instance.GetNntpConnections() >= 8) {
                AddMsg(ErrorType.Info, resources["info_connections"]);
            }
            if (AppConfig.Instance.GetFlatrateActivated()) {
                AddMsg(ErrorType.Info, resources["info_flatrate"]);
                if (!AppConfig.Instance.GetFlatrateOptional()) {
                    AddMsg(ErrorType.Info, resources["info_flatrate_optional"]);
                }
            }
        }

        /// <summary>
        /// Calls the handlers synchronously on the calling thread; with no subscribers the message
        /// is simply dropped.
        /// </summary>
        private void AddMsg(ErrorType errorType, string text) {
            ErrorDiagnosisMessage msg = new ErrorDiagnosisMessage();
            msg.ErrorType = errorType;
            msg.Text = text;
            if (onMessage != null) {
                onMessage(msg);
            }
        }
        
    }

}
