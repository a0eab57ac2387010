using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.util;
using NntpApp.yenc;

namespace NntpApp.task
{
	/// <summary>
	/// Downloads a list of articles into the download folder: each part with BODY from the news
	/// servers, yEnc-decoded and joined in part order into a .tmp file, which gets the file's name
	/// when complete. It runs only while the account may download (ZalraDorPermission).
	/// </summary>
	public class TaskDownload : Task
	{
		private static readonly XResource resources = new XResource("Download");

		private string folder;
		private List<Article> articles;
		/// <summary>Articles already written; a requeued task goes on with the next.</summary>
		private int done;
		private Map<long, NntpProtocol> connections = new Map<long, NntpProtocol>();

		/// <summary>Why the task failed, or null.</summary>
		public string ErrorText;

		/// <param name="folder">sub-folder of the download folder for the files, or null</param>
		/// <param name="title">text in the transfer list, or null for the first file's subject</param>
		/// <param name="newsgroup">newsgroup shown in the transfer list, or null for the first file's</param>
		/// <param name="articles">the files</param>
		/// <param name="paused">queue the task paused</param>
		public TaskDownload(string folder, string title, string newsgroup, List<Article> articles, bool paused) {
			this.folder = folder;
			this.articles = articles;
			Paused = paused;
			QueueText = title ?? articles[0].Subject + (articles.Count > 1 ? " (+" + (articles.Count - 1) + ")" : "");
			Newsgroup = newsgroup ?? articles[0].Newsgroup;
			foreach (Article article in articles) {
				Size += article.Size;
				if (article.Date > Date)
					Date = article.Date;
			}
		}

		/// <summary>
		/// Puts the task into the transfer queue.
		/// </summary>
		public void Run() {
			ErrorText = null;
			TaskQueue.Instance.Add(this);
		}

		public override string GetWebIcon() {
			return "download.gif";
		}

		internal override void Execute() {
			if (Canceled)
				return;
			DateStarted = DateTime.Now;
			try {
				CheckAllowed();
				ZalraDorArticle.PrefetchZalraDorArticles(articles.GetRange(done, articles.Count - done));
				string dir = AppConfig.Instance.GetDownloadFolder();
				if (folder != null)
					dir = Path.Combine(dir, SafeName(folder));
				for (; done < articles.Count && !Canceled; done++)
					Download(articles[done], dir);
			} catch (Exception e) {
				AppLog.Log(e);
				ErrorText = e.Message;
				AppEvents.FireFailedDownload(this);
			} finally {
				foreach (NntpProtocol nntp in connections.Values)
					Close(nntp);
				connections.Clear();
			}
		}

		private void Download(Article article, string dir) {
			string name = null;
			string tmp = null;
			FileStream file = null;
			long written = 0;
			try {
				for (int n = 1; n <= article.CountParts(); n++) {
					WaitWhilePaused();
					if (Canceled)
						return;
					CheckAllowed();
					Article part = article.GetPart(n);
					if (part == null)
						throw new IOException(resources["error_part", n, article.Subject]);
					string partName;
					byte[] data = Fetch(part, out partName);
					if (file == null) {
						name = SafeName(FileNameUtil.GetFilenameWithoutFolder(partName));
						Directory.CreateDirectory(dir);
						tmp = Path.Combine(dir, name + ".tmp");
						file = new FileStream(tmp, FileMode.Create);
					}
					file.Write(data, 0, data.Length);
					written += data.Length;
					Received += data.Length;
					SpeedLimitController.Instance.AddBytes(data.Length);
					if (Size > 0)
						Progress = (int)Math.Min(100, Received * 100 / Size);
				}
				file.Close();
				file = null;
				string path = Path.Combine(dir, name);
				File.Delete(path);
				File.Move(tmp, path);
				tmp = null;
				AppEvents.FireFileDownloaded(path);
			} finally {
				if (file != null)
					file.Close();
				if (tmp != null) {
					File.Delete(tmp);
					Received -= written;
				}
			}
		}

		/// <summary>
		/// The decoded part from the first enabled news server, by speed-adjusted weight, that
		/// sends it intact; after a failure the next server is asked.
		/// </summary>
		private byte[] Fetch(Article part, out string name) {
			List<NewsServer> servers = NewsServerList.Instance.GetList(false, true);
			servers.Sort((a, b) => b.WeightSpeed.CompareTo(a.WeightSpeed));
			Exception error = new IOException(resources["error_servers"]);
			foreach (NewsServer server in servers) {
				NntpProtocol nntp = connections[server.ID];
				try {
					if (nntp == null) {
						nntp = new NntpProtocol(server);
						connections[server.ID] = nntp;
					}
					if (server.SelectGroup)
						nntp.SelectGroup(part.Newsgroup, false);
					return YEncDecoder.Decode(nntp.Body(part.MessageID), out name);
				} catch (InvalidDataException e) {
					error = e;
				} catch (Exception e) {
					error = e;
					if (nntp != null)
						Close(nntp);
					connections.Remove(server.ID);
				}
			}
			name = null;
			throw error;
		}

		private static void Close(NntpProtocol nntp) {
			try {
				nntp.Dispose();
			} catch (Exception e) {
				AppLog.Log(e);
			}
		}

		private void CheckAllowed() {
			if (!ZalraDorPermission.DownloadAllowed)
				throw new Exception(resources.TranslateAppName(resources["error_account"], false));
		}

		private void WaitWhilePaused() {
			while ((AppEvents.IsPaused || Paused) && !Canceled)
				Thread.Sleep(200);
		}

		private static string SafeName(string name) {
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return name;
		}
	}
}
