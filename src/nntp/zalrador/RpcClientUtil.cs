/*
 * Runs an RPC action on a named background thread, with retries, and reports the outcome once
 * through a callback.
 */
using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {

    public class RpcClientUtil {

        public delegate void RunActionDlg(RpcClient rpc);
        public delegate void ActionFinishedDlg(bool success);

        /// <summary>
        /// Tries up to attempts times. An RpcException ends the loop at once without success. Any
        /// other exception disposes the client, waits errorWaitMillis (except after the last try)
        /// and retries with a fresh client. Example: attempts 3, two failures then success means
        /// two sleeps and finished(true). With attempts 0, run is never called and finished(false).
        /// The client is always disposed before finished runs on the worker thread, and exceptions
        /// from finished are only logged.
        /// </summary>
        public static void Call(string name, RpcClient.ServerType serverType, int attempts, int errorWaitMillis, RunActionDlg run, ActionFinishedDlg finished) {
            ThreadUtil.StartThread(name, delegate() {
                RpcClient rpc = null;
                bool success = false;
                for (int i = 0; i < attempts; i++) {
                    try {
                        if (rpc == null) {
                            rpc = new RpcClient(serverType);
                        }
                        run(rpc);
                        success = true;
                    } catch (RpcException rpcE) {
                        AppLog.Log(rpcE); // only log && don't retry
                    } catch (Exception e) {
                        AppLog.Log(e);
                        if (rpc != null) {
                            rpc.Dispose();
                            rpc = null;
                        }
                        if (i < attempts - 1) {
                            Thread.Sleep(errorWaitMillis);
                        }
                        continue;
                    }
                    break;
                }
                if (rpc != null) {
                    rpc.Dispose();
                    rpc = null;
                }
                try {
                    finished(success);
                } catch (Exception e) {
                    AppLog.Log(e);
                }
            });
        }

    }

}
