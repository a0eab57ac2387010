using System;
using System.Collections.Generic;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.nntp.autodl
{
	/// <summary>
	/// Downloads whole threads: loads a thread's files from the service and queues one
	/// TaskDownload for them, into a folder named after the thread. The automatic start needs
	/// every file complete on the server; otherwise the thread's FailedStartAction decides.
	/// </summary>
	public class AutoDownloadManager
	{
		public static readonly AutoDownloadManager Instance = new AutoDownloadManager();

		private static readonly XResource resources = new XResource("Download");

		private Map<long, Entry> entries = new Map<long, Entry>();

		private AutoDownloadManager() {
		}

		/// <summary>
		/// Starts the download of the thread on a worker thread, unless it is already in progress.
		/// </summary>
		public void AddThread(Filegroup thread, FailedStartAction onFailedStart) {
			Entry entry;
			lock (entries) {
				entry = entries[thread.FilegroupID];
				if (entry != null && entry.State != DownloadState.Finished && entry.State != DownloadState.Error)
					return;
				entry = new Entry(thread, onFailedStart);
				entries[thread.FilegroupID] = entry;
			}
			ThreadUtil.StartThread("Auto Download", delegate { Start(entry); });
		}

		/// <summary>
		/// The threads started, in no particular order.
		/// </summary>
		public List<Entry> GetEntries() {
			lock (entries)
				return new List<Entry>(entries.Values);
		}

		private void Start(Entry entry) {
			entry.State = DownloadState.Search;
			List<Article> articles = null;
			Exception error = null;
			try {
				Filegroup thread;
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
					articles = rpc.GetThreadFiles(entry.Thread.FilegroupID, out thread);
				ZalraDorArticle.PrefetchZalraDorArticles(articles);
			} catch (Exception e) {
				error = e;
			}

			if (articles != null && articles.Count > 0 && articles.TrueForAll(a => a.IsComplete())) {
				Queue(entry, articles);
				return;
			}
			if (error == null)
				error = new Exception(resources["autodl_failed", entry.Thread.Title]);
			switch (entry.OnFailedStart) {
				case FailedStartAction.LoadAllFiles:
					if (articles != null && articles.Count > 0) {
						Queue(entry, articles);
						return;
					}
					break;
				case FailedStartAction.Info:
				case FailedStartAction.OpenFilegroup:
					AppEvents.Error(error);
					break;
			}
			entry.State = DownloadState.Error;
		}

		private void Queue(Entry entry, List<Article> articles) {
			Filegroup thread = entry.Thread;
			TaskDownload task = new TaskDownload(thread.Title, thread.Title, thread.Newsgroup, articles, false);
			task.Ended = delegate {
				entry.State = task.ErrorText == null && !task.Canceled ? DownloadState.Finished : DownloadState.Error;
			};
			entry.State = DownloadState.Download;
			task.Run();
		}

		public class Entry
		{
			public Filegroup Thread;
			public FailedStartAction OnFailedStart;
			public volatile DownloadState State = DownloadState.Initial;

			public Entry(Filegroup thread, FailedStartAction onFailedStart) {
				Thread = thread;
				OnFailedStart = onFailedStart;
			}
		}
	}
}
