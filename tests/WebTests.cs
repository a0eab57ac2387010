/*
 * Starts the program's web server once, on a loopback port found by binding port 0, and drives it
 * with hand-written HTTP/1.0 requests, each on a new TCP connection. Request parses only the
 * status code, the Location header and the name=value part of Set-Cookie, so tests check
 * redirects, sessions and page text. Most tests first post the password to /login and then send
 * the returned cookie. Tests also read and change process-wide state (the task queue, the pause
 * flag, subscriptions, config) and reset it in finally blocks. The static port changes when the
 * settings test moves the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NntpApp.nntp;
using NntpApp.task;
using NntpApp.web;
using Xunit;
using static NntpApp.Tests.DownloadSetup;

namespace NntpApp.Tests {
	/// <summary>
	/// The web interface as the program starts it, on a free loopback port, asked over HTTP. It
	/// pauses the download queue, so it runs with the download tests.
	/// </summary>
	[Collection("Downloads")]
	public class WebTests {
		private const string Password = "web-secret";
		/// <summary>
		/// Initialized before port is first read, so the server is started once and every test
		/// reuses it; the settings test overwrites it once the server has moved.
		/// </summary>
		private static int port = StartServer();

		private static int FreePort() {
			// Binding port 0 makes the OS pick an unused port; the listener is stopped again so
			// the web server can bind that port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int p = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return p;
		}

		private static int StartServer() {
			int p = FreePort();
			// Enabled flag, port and password are set before Start so the server comes up on the
			// chosen port with the known password.
			AppConfig.Instance.SetBool("Webserver.Enabled", true);
			AppConfig.Instance.SetString("Webserver.Port", p.ToString());
			AppConfig.Instance.SetString("Webserver.Password", Password);
			WebServer.Start();
			return p;
		}

		private class Reply {
			public int Status;
			public string Location, Cookie, Body;
		}

		/// <summary>
		/// One request; a form body makes it a POST.
		/// </summary>
		private static Reply Request(string path, string cookie = null, string form = null) {
			// HTTP/1.0 without keep-alive has the server close the connection after the reply,
			// which is what lets ReadToEnd below return.
			using (TcpClient client = new TcpClient("127.0.0.1", port)) {
				Stream stream = client.GetStream();
				byte[] body = Encoding.UTF8.GetBytes(form ?? "");
				// Content-Length is sent only with a form, e.g. "password=guess&r=%2Fsearch" gives
				// 26.
				string head = (form == null ? "GET " : "POST ") + path + " HTTP/1.0\r\nHost: 127.0.0.1\r\n"
					+ (cookie == null ? "" : "Cookie: " + cookie + "\r\n")
					+ (form == null ? "" : "Content-Type: application/x-www-form-urlencoded\r\nContent-Length: " + body.Length + "\r\n")
					+ "\r\n";
				byte[] h = Encoding.UTF8.GetBytes(head);
				stream.Write(h, 0, h.Length);
				stream.Write(body, 0, body.Length);
				string text = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
				int end = text.IndexOf("\r\n\r\n");
				string[] lines = text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None);
				// The status line splits on spaces, so "HTTP/1.1 302 Found" yields 302 from the
				// second token; the body starts after the four CRLF characters.
				Reply reply = new Reply { Status = int.Parse(lines[0].Split(' ')[1]), Body = text.Substring(end + 4) };
				foreach (string line in lines.Skip(1)) {
					// Header names match case-sensitively with a single space; if a header
					// repeats, the last one wins.
					if (line.StartsWith("Location: "))
						reply.Location = line.Substring(10);
					// Only name=value before the first ';' is kept, so "id=abc; Path=/" becomes
					// "id=abc", ready to send back as a Cookie header.
					if (line.StartsWith("Set-Cookie: "))
						reply.Cookie = line.Substring(12).Split(';')[0];
				}
				return reply;
			}
		}

		private static string Login() {
			// %2F is an encoded "/", the page the login redirects to; the cookie comes from that
			// redirect.
			return Request("/login", null, "password=" + Password + "&r=%2F").Cookie;
		}

		[Fact]
		public void AWrongPasswordShowsTheFormAgainAndTheRightOneSignsIn() {
			Reply wrong = Request("/login", null, "password=guess&r=%2Fsearch");
			Assert.Equal(200, wrong.Status);
			Assert.Null(wrong.Cookie);
			Assert.Contains("The password is wrong.", wrong.Body);
			Assert.Contains("name=\"password\"", wrong.Body);
			// An unknown session cookie is treated like none and redirected.
			Assert.Equal(302, Request("/search", "zalrador_session=made-up").Status);

			// An empty password is refused the same way as a wrong one.
			Reply empty = Request("/login", null, "password=&r=%2Fsearch");
			Assert.Null(empty.Cookie);
			Assert.Contains("The password is wrong.", empty.Body);

			Reply right = Request("/login", null, "password=" + Password + "&r=%2Fsearch");
			Assert.Equal(302, right.Status);
			Assert.Equal("/search", right.Location);
			Reply search = Request("/search?q=night", right.Cookie);
			Assert.Equal(200, search.Status);
			Assert.Contains("<a href=\"/filegroup/1001\">Night Train Orchestra - Live Sessions</a>", search.Body);
		}

		[Fact]
		public void APageBeforeSignInRedirectsToTheLoginButStaticFilesAreServed() {
			Reply page = Request("/transferlist");
			Assert.Equal(302, page.Status);
			// r carries the requested path, and the login form echoes it in a field so signing in
			// returns there.
			Assert.Equal("/login?r=/transferlist", page.Location);

			Reply login = Request("/login?r=/transferlist");
			Assert.Equal(200, login.Status);
			Assert.Contains("value=\"/transferlist\"", login.Body);

			// Files under /res need no cookie; a missing one gives 404 instead of the login
			// redirect.
			Reply script = Request("/res/web.js");
			Assert.Equal(200, script.Status);
			Assert.Contains("function checkAll(list)", script.Body);
			Assert.Equal(404, Request("/res/missing.js").Status);
		}

		[Fact]
		public void TheNewsgroupWizardImportsTwoCategoriesThatNewsgroupsThenLists() {
			string cookie = Login();
			Assert.Contains("Top 10 Music", Request("/newsgroup_wizard", cookie).Body);

			// Repeated ID fields select several categories in one post.
			Reply import = Request("/newsgroup_wizard", cookie, "ID=14&ID=15&import_newsgroups=Import");
			Assert.Equal(302, import.Status);
			Assert.Equal("/newsgroups", import.Location);

			string list = Request("/newsgroups", cookie).Body;
			// Grouping is checked by position: each group link must lie between the Music and
			// Movies headings, or after Movies.
			int music = list.IndexOf("<h2>Music</h2>"), movies = list.IndexOf("<h2>Movies</h2>");
			Assert.True(music >= 0 && movies > music);
			foreach (string group in new[] { "alt.binaries.sounds.mp3.demo", "alt.binaries.sounds.lossless.demo" })
				Assert.InRange(list.IndexOf("<a href=\"/newsgroup/" + group + "\">"), music, movies);
			foreach (string group in new[] { "alt.binaries.multimedia.demo", "alt.binaries.pictures.nature" })
				Assert.True(list.IndexOf("<a href=\"/newsgroup/" + group + "\">") > movies);
		}

		[Fact]
		public void AFilegroupPageShowsItsFilesNfoAndComments() {
			string body = Request("/filegroup/1001", Login()).Body;
			Assert.Contains("<h1>Night Train Orchestra - Live Sessions</h1>", body);
			Assert.Contains("<input type=\"checkbox\" name=\"ID\" id=\"2001\" value=\"2001\">", body);
			Assert.Contains("<input type=\"checkbox\" name=\"ID\" id=\"2002\" value=\"2002\">", body);
			Assert.Contains("javascript:checkAll(f.ID)", body);
			Assert.Contains("ORCHESTRA", body);
			Assert.Contains("<b>trainspotter</b>", body);
			Assert.Contains("Great recording, clean audio all the way through.", body);
		}

		[Fact]
		public void DownloadingTwoTickedFilesQueuesOneTaskThatTheTransferListShows() {
			string cookie = Login();
			// The snapshot lets Except isolate the one task this post adds; pausing first keeps it
			// queued so the transfer list shows it as paused.
			List<Task> before = TaskQueue.Instance.GetTasks();
			AppEvents.SetPauseDownloads(true);
			TaskDownload task = null;
			try {
				Reply page = Request("/filegroup/1001", cookie, "cmd=article.download&ID=2001&ID=2002");
				Assert.Equal(200, page.Status);
				List<Task> added = TaskQueue.Instance.GetTasks().Except(before).ToList();
				// Two ticked files give a single task; its text names the first file with "(+1)"
				// for the rest, and its size is the sum of both.
				task = Assert.IsType<TaskDownload>(Assert.Single(added));
				Assert.Equal("Night Train Orchestra - Live Sessions [1/2] - \"night_train_live_01.txt\"  (+1)", task.QueueText);
				Assert.Equal(StubFile("night_train_live_01.txt").Length + StubFile("night_train_live_02.txt").Length, task.Size);

				string list = Request("/transferlist", cookie).Body;
				Assert.Contains("<input type=\"checkbox\" name=\"ID\" id=\"" + task.ID + "\" value=\"" + task.ID + "\">", list);
				// Quotes in the label come out as &quot;.
				Assert.Contains("<label for=\"" + task.ID + "\">Night Train Orchestra - Live Sessions [1/2] - &quot;night_train_live_01.txt&quot;  (+1)</label>", list);
				Assert.Contains("<td>paused</td>", list);
				Assert.Contains("<a href=\"/newsgroup/alt.binaries.sounds.mp3.demo\">", list);
			} finally {
				// Cancelling, unpausing and then waiting for the task to leave the queue keeps it
				// out of later tests.
				if (task != null)
					task.Canceled = true;
				AppEvents.SetPauseDownloads(false);
			}
			WaitUntil(() => !TaskQueue.Instance.GetTasks().Contains(task));
		}

		[Fact]
		public void PauseCommandsSwitchThePauseAndRedirectOnlyToALocalPath() {
			string cookie = Login();
			try {
				Reply on = Request("/cmd/pause_on?r=/transferlist", cookie);
				Assert.True(AppEvents.IsPaused);
				Assert.Equal(302, on.Status);
				Assert.Equal("/transferlist", on.Location);

				// Protocol-relative, backslash, absolute and empty targets all fall back to "/",
				// and pause_off still runs.
				foreach (string target in new[] { "//evil.example/", "/%5Cevil.example", "http://evil.example/", "" })
					Assert.Equal("/", Request("/cmd/pause_off?r=" + target, cookie).Location);
				Assert.False(AppEvents.IsPaused);

				// Without a cookie the command is not run, and the login target keeps the path but
				// drops its query.
				Assert.Equal("/login?r=/cmd/pause_on", Request("/cmd/pause_on?r=/transferlist").Location);
				Assert.False(AppEvents.IsPaused);
			} finally {
				AppEvents.SetPauseDownloads(false);
			}
		}

		[Fact]
		public void AThreadLinkRedirectsToItsFilegroupPage() {
			// No sign-in is needed here: a thread link redirects to its filegroup page, while a
			// file link gives 404 without a Location.
			Reply thread = Request("/link/" + ZalradorLink.NewThreadLink(1001, false));
			Assert.Equal(302, thread.Status);
			Assert.Equal("/filegroup/1001", thread.Location);

			Reply files = Request("/link/" + ZalradorLink.NewFileLink(new long[] { 2001, 2002 }, true));
			Assert.Equal(404, files.Status);
			Assert.Null(files.Location);
		}

		[Fact]
		public void AnUnknownPathGivesAnEmptyPageAndAnErrorShowsTheErrorPage() {
			string cookie = Login();
			// An unmatched path returns 200 with an empty body, while "/" redirects.
			Reply unknown = Request("/nothing-here", cookie);
			Assert.Equal(200, unknown.Status);
			Assert.Equal("", unknown.Body);
			Assert.Equal(302, Request("/", cookie).Status);

			// A missing thread is reported on the error page, still with status 200.
			Reply missing = Request("/filegroup/999999", cookie);
			Assert.Equal(200, missing.Status);
			Assert.Contains("<title>Error - ZalraDor</title>", missing.Body);
			Assert.Contains("The thread was not found.", missing.Body);

			// Markup in the group name must not come back verbatim.
			Reply group = Request("/newsgroup/<b>", cookie);
			Assert.DoesNotContain("<b>", group.Body);
		}

		[Fact]
		public void TheNewsgroupManagerSubscribesAndUnsubscribesASearchedGroup() {
			string cookie = Login();
			string group = "alt.binaries.pictures.nature";
			// Unsubscribing first sets a known start, since the group may already be subscribed,
			// e.g. by the wizard import test.
			Request("/newsgroup_manager", cookie, "q=pictures&unsubscribe=" + group);
			Assert.Null(NewsgroupList.Subscribed.Find(group));
			Assert.Contains("<button type=\"submit\" name=\"subscribe\" value=\"" + group + "\">", Request("/newsgroup_manager?q=pictures", cookie).Body);

			Reply subscribe = Request("/newsgroup_manager", cookie, "q=pictures&subscribe=" + group);
			// Subscribing redirects back to the search, keeping q.
			Assert.Equal("/newsgroup_manager?q=pictures", subscribe.Location);
			Assert.NotNull(NewsgroupList.Subscribed.Find(group));
			Assert.Contains("name=\"unsubscribe\" value=\"" + group + "\"", Request("/newsgroup_manager?q=pictures", cookie).Body);

			Request("/newsgroup_manager", cookie, "q=pictures&unsubscribe=" + group);
			Assert.Null(NewsgroupList.Subscribed.Find(group));
		}

		[Fact]
		public void TheDownloadWizardStartsAThreadGivenByLinkAndRefusesAnUnknownOne() {
			string cookie = Login();
			// The link is escaped because it travels as a form value.
			Reply start = Request("/wizard", cookie, "link=" + Uri.EscapeDataString(ZalradorLink.NewThreadLink(1006, false).ToString()));
			Assert.Equal(302, start.Status);
			Assert.Equal("/wizard", start.Location);
			Assert.Contains("<a href=\"/filegroup/1006\">", Request("/wizard", cookie).Body);

			Reply unknown = Request("/wizard", cookie, "link=999999");
			Assert.Equal(200, unknown.Status);
			Assert.Contains("No thread was found for this link or ID.", unknown.Body);
			// The failed row appears only later, so the page is polled.
			WaitUntil(() => Request("/wizard", cookie).Body.Contains("<td>failed</td>"));
		}

		[Fact]
		public void SettingsAreSavedAndFilesAndTheServerMoveToTheNewFolderAndPort() {
			string cookie = Login();
			AppConfig cfg = AppConfig.Instance;
			// Kept for the finally block: the form has no erotic field, so saving turns the filter
			// off.
			bool erotic = cfg.GetFilterErotic();
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
			File.WriteAllText(Path.Combine(dir, "moved.txt"), "x");
			int moved = FreePort();
			try {
				Request("/files", cookie);
				// An empty password leaves the stored one unchanged, and speedlimit=on turns the
				// limit on.
				Reply save = Request("/settings", cookie, "folder=" + Uri.EscapeDataString(dir)
					+ "&connections=7&speedlimit=on&password=&port=" + moved + "&save=Save");
				// Set at once because the server now listens on the new port, as the absolute
				// redirect shows; the field stays changed for later tests.
				port = moved;
				Assert.Equal("http://127.0.0.1:" + moved + "/settings", save.Location);
				Assert.Contains("moved.txt", Request("/files", cookie).Body);
				Assert.Equal(7, cfg.GetNntpConnections());
				Assert.True(cfg.GetBool("SpeedLimit.Enabled", false));
				Assert.False(cfg.GetFilterErotic());
				Assert.Equal(Password, cfg.GetString("Webserver.Password", null));
				Assert.Contains("Nntp.Connections=7", File.ReadAllText(Path.Combine(Program.CfgPath, "config.txt")));
			} finally {
				// Clears the keys the form set, restores the filter and deletes the folder; the
				// server keeps the moved port.
				cfg.SetString("Nntp.Connections", null);
				cfg.SetString("SpeedLimit.Enabled", null);
				cfg.SetBool("Filter.Erotic", erotic);
				cfg.SetString("Download.Folder", null);
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void TheChatShowsTheRoomAndSendingEndsAtTheRefusedSignIn() {
			string cookie = Login();
			string chat = Request("/chat", cookie).Body;
			// Smileys in messages are rendered as images.
			Assert.Contains("<div><b>nightowl:</b> Hello everyone <img src=\"/res/images/smiley_2.gif\" alt=\":)\"></div>", chat);
			Assert.Contains("<div><b>hiker2:</b> Thanks! <img src=\"/res/images/smiley_16.gif\" alt=\";)\"></div>", chat);

			Assert.Contains("No ZalraDor account is set up.", Request("/chat", cookie, "message=hello").Body);
			try {
				// With an account set, sign-in is refused and the typed message stays in the
				// input.
				SetAccount(true);
				Reply refused = Request("/chat", cookie, "message=hello");
				Assert.Contains("Login failed.", refused.Body);
				Assert.Contains("value=\"hello\"", refused.Body);
			} finally {
				SetAccount(false);
			}
		}
	}
}
