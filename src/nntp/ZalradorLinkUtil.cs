using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp.zalrador;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// Opens zalrador links in the main window.
	/// </summary>
	public static class ZalradorLinkUtil {
		/// <summary>
		/// Opens what the link names: a thread with its files (or its thumbnails for a thumbnail
		/// link), files, a search, an image search or a newsgroup, each in a new tab. A thread or
		/// file link starts its download when it says so or startDownload is set. Anything else is
		/// ignored.
		/// </summary>
		public static void OpenLink(Control source, string link, bool startDownload) {
			ZalradorLink zlink = ZalradorLink.ParseLink(link);
			if (zlink == null)
				return;
			startDownload |= zlink.StartDownload;
			if (zlink.IsThreadLink && zlink.Thumbnails) {
				AppCommands.OpenThumbnailThread(zlink.Newsgroup, zlink.ID, zlink.Title);
			} else if (zlink.IsThreadLink) {
				Filegroup thread = new Filegroup();
				thread.FilegroupID = zlink.ID;
				thread.MessageID = zlink.ID.ToString();
				thread.Title = "";
				ZalraDorUtil.OpenFilegroup(source, thread, startDownload, false);
			} else if (zlink.IsFileLink) {
				OpenFiles(source, zlink.IDs, startDownload);
			} else if (zlink.IsSearchImage) {
				ZalraDorImageSearchForm form = new ZalraDorImageSearchForm();
				ZalraDor.Instance.AddTab(form, zlink.SearchText);
				form.OpenSearchImage(zlink.SearchText, true);
			} else if (zlink.IsSearch) {
				SearchForm form = new SearchForm();
				ZalraDor.Instance.AddTab(form, zlink.SearchText);
				form.StartSearch(zlink.SearchText, zlink.IsSearchFile, zlink.SearchCategory);
			} else if (zlink.IsNewsgroup) {
				AppCommands.OpenNewsgroup(zlink.Newsgroup);
			}
		}

		/// <summary>
		/// Loads the files from the service on a worker thread and lists them in a tab named after
		/// the first one's subject.
		/// </summary>
		private static void OpenFiles(Control source, long[] ids, bool startDownload) {
			ThreadUtil.StartThread("OpenFiles", delegate {
				try {
					List<Article> articles;
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.SearchAnonymous))
						articles = rpc.GetArticles(ids);
					if (articles.Count == 0)
						return;
					Filegroup thread = new Filegroup();
					thread.Title = SubjectToTitle.Convert(articles[0].Subject);
					thread.Newsgroup = articles[0].Newsgroup;
					thread.Articles = articles;
					ThreadContentPanel panel = AppCommands.ShowThreadFiles(thread.Newsgroup, thread, thread.Title);
					panel.SetFiles(thread.Newsgroup, thread);
					if (startDownload)
						new TaskDownload(thread.Title, thread.Title, thread.Newsgroup, articles, false).Run();
				} catch (Exception e) {
					ThreadUtil.RunInMainThreadWait(ZalraDor.Instance, delegate { ZalraDorUtil.Error(source, e); });
				}
			});
		}
	}
}
