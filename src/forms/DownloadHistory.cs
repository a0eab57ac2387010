using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using NntpApp.nntp;
using NntpApp.util;
using System.Threading;

namespace NntpApp.forms
{
	/// <summary>DownloadHistory remembers previously downloaded files and which files are new.</summary>
	public class DownloadHistory
	{
		public static DownloadHistory Instance = new DownloadHistory();

		/// <summary>allFiles is a cache of all found files, which may be null.</summary>
		List<string> allFiles;
		volatile bool loading;
		/// <summary>newFiles is always initialized.</summary>
		List<string> newFiles = new List<string>();

		object sync = new object();
		object loadingSyncFinished = new object();

		private DownloadHistory()
		{
		}

		/// <summary>Start listening to appEvents FileDownloaded method.</summary>
		public void Init()
		{
			// Subscribing twice would not create duplicates, since AddFileToList ignores names
			// already present.
			AppEvents.FileDownloaded += new FileDownloadedHandler(FileDownloaded);
		}

		private void FileDownloaded(string path)
		{
			AddFile(path);
		}

		/// <summary>Adds a file to the list of all files and to the new files list if not already there.</summary>
		public void AddFile(string path)
		{
			if (!IncludeFile(path))
				return;
			lock (sync)
			{
				// Register this file as a downloaded file.
				if (allFiles != null)
					AddFileToList(allFiles, path);
				// Add the new file.
				AddFileToList(newFiles, path);
			}
		}

		/// <summary>Our sync object must be used for synchronizing access to GetNewFiles()
		/// and GetAllFiles() when using them in a foreach loop.</summary>
		public object GetSync()
		{
			return sync;
		}

		/// <summary>The sync object may be necessary for thread-safety using this method!</summary>
		public List<string> GetNewFiles()
		{
			List<string> result;
			lock (sync)
			{
				// This is copied under the lock; the optional filter then works on the copy
				// without blocking other threads.
				result = new List<string>(newFiles);
			}
			// Remove erotic files, if configured.
			if (AppConfig.Instance.GetFilterErotic())
				result = NntpUtil.RemoveEroticFiles(result);
			return result;
		}

		/// <summary>May return null. The sync object may be necessary for thread-safety using this method!</summary>
		public List<string> GetAllFiles(bool waitFinished)
		{
			return GetAllFiles(waitFinished, Timeout.InfiniteTimeSpan);
		}

		/// <summary>May return null. The sync object may be necessary for thread-safety using this method!</summary>
		public List<string> GetAllFiles(bool waitFinished, TimeSpan maxWait)
		{
			DateTime endDate;
			TimeSpan timeToWait;
			// Start loader, exactly once.
			lock (sync)
				if (allFiles == null)
				{
					// Seeding with newFiles gives callers a non-null list at once, and setting it
					// under sync means only the first caller starts a loader.
					allFiles = new List<string>(newFiles);
					loading = true;
					new LoadFilesThread();
				}
			if (waitFinished)
			{
				// Wait for loading to be finished.
				if (maxWait.TotalSeconds <= 0)
					// Infinite.
					lock (loadingSyncFinished)
						while (loading)
							Monitor.Wait(loadingSyncFinished);
				else
				{
					// Finite with endDate.
					endDate = DateTime.Now + maxWait;
					lock (loadingSyncFinished)
						while (loading)
						{
							// The remaining time is recomputed after each wake-up, so the total
							// wait stays near maxWait even if Wait returns early.
							timeToWait = endDate - DateTime.Now;
							if (timeToWait.TotalSeconds <= 0)
								break;
							Monitor.Wait(loadingSyncFinished, timeToWait);
						}
				}
			}
			// Return a copy of the allFiles list to iterate over.
			List<string> result;
			// The copy is taken under the lock so callers can iterate without holding it.
			// Filtering happens outside the lock to keep it short.
			lock (sync)
				result = new List<string>(allFiles);
			// Remove erotic files, if configured.
			if (AppConfig.Instance.GetFilterErotic())
				result = NntpUtil.RemoveEroticFiles(result);
			return result;
		}

		/// <summary>LoadFilesThread fills the DownloadHistory.allFiles in a background
		/// thread and also sends newly found files to the list of new files.</summary>
		private class LoadFilesThread
		{
			List<string> allFiles;
			DateTime lastRefreshed;

			public LoadFilesThread()
			{
				ThreadUtil.StartThread("LoadFiles", delegate() { Run(); });
			}

			private void Run()
			{
				try
				{
					lastRefreshed = DateTime.Now;
					FillAllFiles();
					SendToDownloadHistory();
				}
				finally
				{
					// This runs in finally so waiters in GetAllFiles are always released, even
					// when the scan throws.
					SetFinished();
				}
			}

			private void SetFinished()
			{
				try
				{
					lock (Instance.loadingSyncFinished)
					{
						Instance.loading = false;
						Monitor.PulseAll(Instance.loadingSyncFinished);
					}
				}
				catch (Exception exc)
				{
					AppLog.Log(exc);
				}
			}

			private void SendToDownloadHistory()
			{
				try
				{
					lock (Instance.sync)
					{
						// Files downloaded during the scan are merged in. A copy is then
						// published, because the thread keeps adding to its own list.
						foreach (string f in Instance.newFiles)
						{
							DownloadHistory.AddFileToList(allFiles, f);
						}
						Instance.allFiles = new List<string>(allFiles);
					}
					AppEvents.FireDownloadFolderChanged();
				}
				catch (Exception exc)
				{
					AppLog.Log(exc);
				}
			}

			private void FillAllFiles()
			{
				allFiles = new List<string>();
				try
				{
					FillAllFiles(AppConfig.Instance.GetDownloadFolder());
				}
				catch (Exception exc)
				{
					AppLog.Log(exc);
				}
				return;
			}

			private void FillAllFiles(string dir)
			{
				// This is checked once per directory, so partial results reach the GUI about every
				// second during long scans.
				CheckRefresh();
				try
				{
					foreach (string f in Directory.GetFiles(dir))
						if (IncludeFile(f))
							allFiles.Add(f);
				}
				catch (Exception exc)
				{
					AppLog.Log(exc);
				}
				// This is a separate try, so a failure listing files still lets subdirectories be
				// scanned.
				try
				{
					foreach (string d in Directory.GetDirectories(dir))
					{
						FillAllFiles(d);
					}
				}
				catch (Exception exc)
				{
					AppLog.Log(exc);
				}
			}

			/// <summary>Puts new files into the list of all files roughly every
			/// second. One reason is to keep the GUI responsive by not locking certain
			/// lists too often.</summary>
			private void CheckRefresh()
			{
				if ((DateTime.Now - lastRefreshed).TotalSeconds > 1)
				{
					SendToDownloadHistory();
					lastRefreshed = DateTime.Now;
				}
			}
		} // LoadFilesThread

		/// <summary>Drops the list of all files, so the next GetAllFiles reads the download
		/// folder again.</summary>
		public void ClearAllFiles()
		{
			lock (sync)
				allFiles = null;
		}

		/// <summary>Removes the given file from all lists.</summary>
		public void Remove(string path)
		{
			lock (sync)
			{
				if (allFiles != null)
					RemoveFromList(allFiles, path);
				RemoveFromList(newFiles, path);
			}
		}

		/// <summary>Removes the given files from all lists.</summary>
		public void Remove(List<string> files)
		{
			lock (sync)
			{
				if (allFiles != null)
					allFiles = RemoveAllFromList(allFiles, files);
				newFiles = RemoveAllFromList(newFiles, files);
			}
		}

		/// <summary>Compares paths case-insensitively.</summary>
		private static bool ListContainsFile(List<string> list, string file)
		{
			foreach (string item in list)
				if (string.Compare(item, file, true) == 0)
					return true;
			return false;
		}

		/// <summary>Compares paths case-insensitively.</summary>
		private static bool RemoveFromList(List<string> list, string file)
		{
			for (int i = 0; i < list.Count; i++)
			{
				string item = list[i];
				if (string.Compare(item, file, true) == 0)
				{
					// Remove from list.
					list.RemoveAt(i);
					i--;
					return true;
				}
			}
			return false;
		}

		private static bool IncludeFile(string file)
		{
			// The path is lowercased so the suffix test ignores case.
			file = file.ToLower();
			// Ignore temp files and Windows Explorer Thumbnail cache.
			return !(file.EndsWith(".tmp") || file.EndsWith("\\thumbs.db"));
		}

		/// <summary>Compares paths case-insensitively.</summary>
		private static void AddFileToList(List<string> list, string file)
		{
			// Names that differ only in case count as one entry. The existing entry is replaced in
			// place rather than duplicated.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				string item = list[i];
				if (string.Compare(item, file, true) == 0)
				{
					// Overwrite with lowercase/uppercase version sorted last.
					list[i] = (item.CompareTo(file) > 0) ? item : file;
					return;
				}
			}
			list.Add(file);
		}

		/// <summary>Compares paths case-insensitively.</summary>
		private static List<string> RemoveAllFromList(
			List<string> list, List<string> removeFiles)
		{
			foreach (string removeFile in removeFiles)
			{
				RemoveFromList(list, removeFile);
			}
			return list;
		}
	}
}
