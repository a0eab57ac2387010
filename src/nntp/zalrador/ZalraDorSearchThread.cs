/*
 * Runs a search against an RpcClient on a background thread, over files or over file groups
 * depending on SearchFiles, and collects each result as the client reports it. Callers set the
 * query fields and then call Start with a callback. The callback gets false for a partial update
 * and true once the search ends. Results and any exception are exposed through public fields that
 * the worker thread reassigns.
 */
using System;
using System.Collections.Generic;
using NntpApp.util;
using System.Windows.Forms;
using NntpApp.yenc;
using System.Security.Cryptography;

namespace NntpApp.nntp.zalrador {
    class ZalraDorSearchThread {

        public string SearchQuery;
        public bool SearchFiles;
        public string SearchCategory;

        /// <summary>
        /// Volatile so the worker sees a value set from another thread; it is checked only before
        /// the search starts and around each callback.
        /// </summary>
        public volatile bool Cancel;
        public Exception Error;

        public List<Filegroup> FoundFilesgroups = new List<Filegroup>();
        public List<Article> FoundFiles = new List<Article>();

        private SearchFinishedDlg onFinished;

        public delegate void SearchFinishedDlg(ZalraDorSearchThread thread, bool finished);

        public void Start(SearchFinishedDlg onFinished) {
            this.onFinished = onFinished;
            ThreadUtil.StartThread("ZalraDorSearch", Run);
        }

        private void Run() {
            try {
                if (Cancel) return;

                using (RpcClient client = new RpcClient(RpcClient.ServerType.SearchAnonymous)) {
                    if (SearchFiles) {
                        List<Article> results = new List<Article>();
                        client.SearchFiles(SearchQuery, SearchCategory, false, delegate(Article article) {
                            results.Add(article);

                            // Partial results go out only when the count is a multiple of fifty,
                            // e.g. after 50, 100 and 150 hits, and not once cancelled; a final 37
                            // hits are seen only in the finished callback.
                            if (DoShowResults(results.Count) && !Cancel) {
                                // A copy is handed out so the caller can read FoundFiles while the
                                // worker keeps adding to results.
                                FoundFiles = new List<Article>(results);
                                onFinished.Invoke(this, false);
                            }
                        });
                        FoundFiles = results;
                    } else {
                        List<Filegroup> results = new List<Filegroup>();
                        bool complete;
                        client.SearchFilegroups(SearchQuery, SearchCategory, false, out complete, delegate(Filegroup filegroup) {
                            results.Add(filegroup);

                            if (DoShowResults(results.Count) && !Cancel) {
                                FoundFilesgroups = new List<Filegroup>(results);
                                onFinished.Invoke(this, false);
                            }
                        });
                        FoundFilesgroups = results;
                    }
                }

            } catch (Exception ex) {
                // After an exception the final callback still runs with true unless cancelled, so
                // the callback should check Error.
                Error = ex;
                AppLog.Log(ex);
            }
            
            // A separate try keeps an exception thrown by the caller's callback from escaping the
            // worker thread; it is logged instead.
            try {
                if (Cancel) return;
                onFinished.Invoke(this, true);

            } catch (Exception ex) {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Called right after each add, so count starts at one and the first partial update comes
        /// at fifty.
        /// </summary>
        private bool DoShowResults(int count) {
            return (count % 50) == 0;
        }

    }

}
