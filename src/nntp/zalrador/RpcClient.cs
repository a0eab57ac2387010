/*
 * Talks to the index servers over one socket stream. A constructor picks a host from the server
 * type, connects on port 443 and logs in. After that, each request method starts with Call, writes
 * its arguments to the shared RpcStream and calls CheckError, which flushes the request and reads
 * the success flag, and then reads the reply. Most replies are sequences in which a true flag
 * comes before each record and false ends the list; private readers such as GetArticle, GetThread
 * and GetNewsgroup must read the fields in the exact order the server writes them. Requests on one
 * instance run one after another, because every method writes and reads the same str field;
 * several calls also push reply values into AppConfig and fire AppEvents.
 */
using NntpApp.nntp.chat;
using NntpApp.nntp.proxy;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.update;
using NntpApp.nntp.watch;
using NntpApp.util;
using System;
using System.Collections.Generic;
using System.IO;

namespace NntpApp.nntp.zalrador
{
    // ***************************************************************************************
    public class RpcClient : IDisposable
    {
        // ┌──────────┬──────┐
        #region ──┤ Enums ├──
        // └──────────┴──────┘

        // ***************************************************************************************
        public enum ServerType
        {
            /// <summary>
            /// Each Anonymous member maps to the same host as its named counterpart in
            /// GetServerForType, but RequiresAccountInfo exempts it from login. Update also logs in
            /// anonymously, while UpdateRelease does not. DNS has no case of its own and falls to
            /// the default search host. Search is the first member, so it is the value serverType
            /// holds when a constructor does not set it.
            /// </summary>
            Search, Chat, Edit, Thumbnail, DNS, EditAnonymous, Update, UpdateRelease, Upload, SearchAnonymous, ThumbnailAnonymous, ChatAnonymous, UploadAnonymous
        }

        // ***************************************************************************************
        public enum TestResultEnum
        {
            /// <summary>
            /// Result of Test: Failed when the echoed text does not match, AccountInvalid when the
            /// echo matched but the server's account flag was false, and Success otherwise.
            /// </summary>
            Failed, AccountInvalid, Success
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────

        // ***************************************************************************************
        public class GroupOverview
        {
            /// <summary>
            /// Filled by GetGroupOverview. The two existence flags are always read from the reply.
            /// The four numbers are zero when the server sends no details for the group.
            /// </summary>
            public bool ExistsFiles, ExistsThumbnails;
            public long GroupID, MessageIndex, NumFiles, NumThreads;
        }

        // ***************************************************************************************
        public class GroupThreadsResult
        {
            /// <summary>
            /// A page of threads returned by GetGroupThreads and its virtual variant. NumThreads
            /// and LastThreadID are read from the reply header, not counted from Threads, so
            /// NumThreads can differ from Threads.Count.
            /// </summary>
            public int NumThreads;
            public long LastThreadID;
            public List<Filegroup> Threads;

            /// <summary>
            /// Gives callers a result with zero counts and an empty, non-null list, so code that
            /// reads Threads needs no null check.
            /// </summary>
            public static GroupThreadsResult Empty()
            {
                return new GroupThreadsResult()
                {
                    NumThreads = 0,
                    LastThreadID = 0L,
                    Threads = new List<Filegroup>()
                };
            }
        }

        // ***************************************************************************************
        public class ChatBannedStatus
        {
            /// <summary>
            /// Returned by ChatSendMessage only when the flag after the send is false. When that
            /// flag is true the method returns null instead.
            /// </summary>
            public DateTime BannedUntil;
            public string Comment;
        }

        // ***************************************************************************************
        public class LogEntry
        {
            /// <summary>
            /// One record from GetLog. The three Err fields are read from the stream only when
            /// IsError is true; otherwise they stay null.
            /// </summary>
            public string Message;
            public bool IsError;
            public string ErrMessage, ErrStacktrace, ErrType;
        }

        // ***************************************************************************************
        public class LogMsg
        {
            public string Message, Error;
        }

        // ***************************************************************************************
        public delegate void ReceiveResult(Article article);

        // ***************************************************************************************
        public delegate void SearchFileDlg(Article article);

        // ***************************************************************************************
        public delegate bool LogEntryDlg(RpcClient.LogEntry entry);

        // ***************************************************************************************
        public delegate void LogMsgListener(RpcClient.LogMsg log);

        // ***************************************************************************************
        public delegate void SearchFilegroupDlg(Filegroup filegroup);

        // ***************************************************************************************
        public delegate bool ChatMessageReceivedDlg(ChatMessage msg);

        // ***************************************************************************************
        private const int ApiVersion = 73;

        /// <summary>
        /// Error texts come from this resource set. TranslateMessage looks up keys of the form err_
        /// followed by the numeric code, and Connect uses err_account when no account is
        /// configured.
        /// </summary>
        private static XResource resources = new XResource("RPC Errors");

        // ┌────────────────┬────────┐
        #region ──┤ Connect Stuff ├──
        // └────────────────┴────────┘

        private ServerType serverType;
        /// <summary>
        /// The socket of this instance's single connection. Connect sets it and Close clears it.
        /// ChatSendMessage, ChatSendPrivateMessage and GetLog change its timeouts before their
        /// requests.
        /// </summary>
        private Socket client;
        /// <summary>
        /// The request/response stream over the socket that every call writes to and reads from.
        /// Close sets it to null.
        /// </summary>
        public RpcStream str;

        // ***************************************************************************************
        public RpcClient()
        {
            // Connects to the search host. serverType keeps its default of Search, so the login
            // sends the configured account.
            Connect(ServerType.Search);
        }

        // ***************************************************************************************
        public RpcClient(ServerType type)
        {
            // The type must be stored before Connect runs, because RequiresAccountInfo and DoLogin
            // read serverType while the connection is set up.
            this.serverType = type;
            Connect(type);
        }

        // ***************************************************************************************
        public RpcClient(string server)
        {
            // Connects to an explicit host name. serverType keeps its default of Search, so an
            // account is required and sent at login whatever the host is.
            Connect(server);
        }

        // ***************************************************************************************
        private void Connect(ServerType type)
        {
            Connect(GetServerForType(type));
        }

        // ***************************************************************************************
        private string GetServerForType(ServerType type)
        {
            // Maps each type to a host. A named type and its Anonymous variant share a host and
            // differ only in login handling. Any type without a case, such as DNS, goes to the
            // search host.
            switch (type)
            {
                case ServerType.Search:      return "search.newsservice.example";
                case ServerType.SearchAnonymous: return "search.newsservice.example";
                case ServerType.Edit:        return "edit.newsservice.example";
                case ServerType.EditAnonymous: return "edit.newsservice.example";
                case ServerType.Upload:      return "upload.newsservice.example";
                case ServerType.UploadAnonymous: return "upload.newsservice.example";
                case ServerType.Chat:        return "chat.newsservice.example";
                case ServerType.ChatAnonymous: return "chat.newsservice.example";
                case ServerType.Thumbnail:   return "pix.newsservice.example";
                case ServerType.ThumbnailAnonymous: return "pix.newsservice.example";
                case ServerType.Update:      return "update.newsservice.example";
                case ServerType.UpdateRelease: return "update.newsservice.example";
                default:                     return "search.newsservice.example";
            }
        }

        // ***************************************************************************************
        private void Connect(string server)
        {
            // Checked before any network work, so a missing account fails at once with a
            // translated message. This exception is thrown outside the try block and is therefore
            // not wrapped in RpcConnectException.
            if (RequiresAccountInfo() && !AppConfig.Instance.IsAccountConfigured())
                throw new Exception(resources.TranslateAppName(resources["err_account"], false));

            try
            {
                // Port 443 is used for every server type.
                this.client = SocketFactory.Instance.Connect(server, 443, false, 10);

                // The inner handler closes the half-open socket and stream before rethrowing, so a
                // failed setup or login does not leave the connection open. The outer handler then
                // wraps every failure, this rethrow included, in RpcConnectException.
                try
                {
                    // Thirty-second send and receive timeouts apply to every later call, unless a
                    // method such as ChatSendMessage or GetLog changes them.
                    client.SetSendTimeout(30000);
                    client.SetReceiveTimeout(30000);
                    this.str = new RpcStream(client.GetStream());
                    // Login is written straight onto the new stream. DoLogin only writes the
                    // credentials and reads nothing back.
                    DoLogin();
                }
                catch (Exception) { Close(); throw; }
            }
            catch (Exception e) { throw new RpcConnectException(e); }
        }

        // ***************************************************************************************
        private bool RequiresAccountInfo()
        {
            // True for every type except the five Anonymous types, DNS and Update. For example,
            // Chat needs an account and ChatAnonymous does not; UpdateRelease needs one and Update
            // does not.
            return serverType != ServerType.SearchAnonymous &&
                   serverType != ServerType.DNS &&
                   serverType != ServerType.EditAnonymous &&
                   serverType != ServerType.Update &&
                   serverType != ServerType.ThumbnailAnonymous &&
                   serverType != ServerType.ChatAnonymous &&
                   serverType != ServerType.UploadAnonymous;
        }

        // ***************************************************************************************
        private void DoLogin()
        {
            // Anonymous connections still send both login fields, as empty strings, so the server
            // reads the same two-string layout in both cases.
            if (!RequiresAccountInfo())
            {
                str.SendString("");
                str.SendString("");
                return;
            }

            // The login name goes first and then the password, in the same order as the two empty
            // strings above.
            str.SendString(AppConfig.Instance.GetLogin());
            string pwd = AppConfig.Instance.GetPassword();

            // For trial accounts, a NUL character and the MAC address text are appended to the
            // password. When no address is found, the plain password is sent.
            if (AppConfig.Instance.IsTrialAccount())
            {
                string mac = ZalraDorTrialAccountUtil.GetMacAddress();
                if (StringUtil.IsNotEmpty(mac))
                    pwd = pwd + "\0" + mac;
            }

            str.SendString(pwd);
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌───────────────────┬────────┐
        #region ── Basic Protocol ──
        // └───────────────────┴────────┘

        // ***************************************************************************************
        public void CheckError()
        {
            // Flushing first pushes out everything queued by Call and the argument writes, so the
            // server has the whole request before this method blocks on the status flag.
            str.Flush();

            // A false status means the reply carries an error string instead of data. The code is
            // parsed from the raw text first, because translation may replace the text that
            // contains it.
            if (!str.GetBool())
            {
                string msg = str.GetString();
                int errno = GetErrorCode(msg);
                msg = TranslateMessage(msg);
                throw new RpcException(msg, errno);
            }
        }

        // ***************************************************************************************
        private string TranslateMessage(string msg)
        {
            // Example: for "17-some text" the code is 17 and the key err_17 is looked up. If the
            // resource set has no such entry, or the text has no numeric prefix, the server text
            // is returned unchanged.
            int errorCode = GetErrorCode(msg);
            if (errorCode != -1)
            {
                string translated = resources["err_" + errorCode];
                if (translated != null)
                    return translated;
            }

            return msg;
        }

        // ***************************************************************************************
        private int GetErrorCode(string msg)
        {
            // The code is the text before the first dash. "42-x" gives 42 and "x" gives -1; a
            // non-numeric prefix gives -1, the fallback passed to ToInt.
            int pos = msg.IndexOf('-');
            if (pos != -1)
                return StringUtil.ToInt(msg.Substring(0, pos), -1);

            return -1;
        }

        // ***************************************************************************************
        public void Call(string method)
        {
            // Compression is on by default. The chat receive and send calls, the user count, log
            // and update calls use the two-argument overload to turn it off.
            Call(method, true);
        }

        // ***************************************************************************************
        public void Call(string method, bool enableCompression)
        {
            // Every request starts here, so each one is logged and sent with the same header:
            // method name, ApiVersion, a client version string, the platform name and the
            // compression flag.
            AppLog.Log("rpc: " + method);

            // Ends the stream's handling of the previous request before the new method name is
            // written. This is why each request method calls Call before writing anything else.
            str.EndOfMethodCall();
            str.SendStringA(method);
            str.SendInt(ApiVersion);
            str.SendString("4.81");
            str.SendString(PlatformSpecific.Instance.Name);
            str.SendBool(enableCompression);
            // The local stream switches compression only after the flag itself has been written.
            str.EnableGZipCompression = enableCompression;
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌────────────────────┬────────┐
        #region ──┤ Search Functions ├──
        // └────────────────────┴────────┘

        // ***************************************************************************************
        public List<Article> SearchFiles(string searchText, string category, bool moreResults)
        {
            // Convenience overload that collects every streamed article into a list instead of
            // handling them one at a time.
            List<Article> results = new List<Article>();

            SearchFiles(searchText, category, moreResults,
            delegate(Article article)
            {
                results.Add(article);
            });

            return results;
        }

        // ***************************************************************************************
        public void SearchFiles(string searchText, string category, bool moreResults, SearchFileDlg processFile)
        {
            // The request layout is search text, category, more-results flag and UI language, in
            // this order.
            Call("search");
            str.SendString(searchText);
            str.SendStringA(category);
            str.SendBool(moreResults);
            str.SendString(Settings.Language);
            CheckError();

            // Each article goes to the callback as soon as it is parsed. The loop ends at the
            // server's false marker, and the callback has no way to stop it early.
            while (str.GetBool())
                processFile(GetArticle());
        }

        // ***************************************************************************************
        public List<ZalraDorPart> GetParts(long fileID)
        {
            // Returns the part list of one file. An empty list means the server sent the end
            // marker straight away.
            Call("msgid");
            str.SendLong(fileID);
            CheckError();

            // An int the method does not use is read and dropped, so the part records that follow
            // start at the right position.
            str.GetInt();
            List<ZalraDorPart> parts = new List<ZalraDorPart>();

            while (str.GetBool())
            {
                ZalraDorPart part = new ZalraDorPart();
                part.PartNum = str.GetInt();
                part.Size = str.GetInt();
                part.MessageID = str.GetStringA();
                parts.Add(part);
            }

            return parts;
        }

        // ***************************************************************************************
        public Map<long, List<ZalraDorPart>> GetPartsBatch(long[] fileIDs)
        {
            // The IDs are sent count-first rather than flag-terminated, so the count must match
            // the number of longs written after it.
            Call("msgid_batch");
            str.SendInt(fileIDs.Length);
            foreach (long fileID in fileIDs)
                str.SendLong(fileID);
            CheckError();

            Map<long, List<ZalraDorPart>> results = new Map<long, List<ZalraDorPart>>();

            while (str.GetBool())
            {
                // Each reply block starts with a file ID, then an unused int that is read and
                // dropped, then that file's own flag-terminated part list.
                long fileID = str.GetLong();
                str.GetInt();

                List<ZalraDorPart> parts = new List<ZalraDorPart>();

                while (str.GetBool())
                {
                    ZalraDorPart part = new ZalraDorPart();
                    part.PartNum = str.GetInt();
                    part.Size = str.GetInt();
                    part.MessageID = str.GetStringA();
                    parts.Add(part);
                }

                // The map is keyed by file ID, so a later block for the same ID replaces the
                // earlier one. IDs the server sends no block for are absent from the map.
                results[fileID] = parts;
            }

            return results;
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌────────────────────────────────┬────────┐
        #region ──┤ Search Filegroups and Threads ├──
        // └────────────────────────────────┴────────┘

        // ***************************************************************************************
        public List<Filegroup> SearchFilegroups(
            string searchText,
            string category, bool more_results, out bool is_more_results)
        {
            // Collects every filegroup into a list. is_more_results is passed straight through
            // from the streaming overload.
            List<Filegroup> results = new List<Filegroup>();

            SearchFilegroups(searchText, category, more_results, out is_more_results,
            delegate(Filegroup filegroup)
            {
                results.Add(filegroup);
            });

            return results;
        }

        // ***************************************************************************************
        public void SearchFilegroups(
            string searchText,
            string category, bool more_results, out bool is_more_results, SearchFilegroupDlg processResult)
        {
            Call("search_threads");
            str.SendString(searchText);
            str.SendStringA(category);
            str.SendBool(more_results);
            str.SendString(Settings.Language);
            CheckError();

            // The more-results flag comes before the filegroup list in the reply, so it must be
            // read first.
            is_more_results = str.GetBool();

            while (str.GetBool())
            {
                Filegroup filegroup = GetThread();
                // Each filegroup passes through ZalraDorThreadRename.CheckThread before the
                // callback sees it.
                ZalraDorThreadRename.CheckThread(filegroup);
                processResult(filegroup);
            }
        }

        // ***************************************************************************************
        public void RenameThread(long threadID, string newTitle)
        {
            Call("rename_thread");
            str.SendLong(threadID);
            str.SendString(newTitle);
            CheckError();
        }

        // ***************************************************************************************
        public void ChatRenameFilegroup(long threadID, string oldTitle, string newTitle)
        {
            // After the new title come the chat nickname, the language and the encoded chat color,
            // with the old title last. This field order must match what the server reads.
            Call("chat_rename_filegroup");
            str.SendLong(threadID);
            str.SendString(newTitle);
            str.SendString(ChatUtil.GetNickname());
            str.SendString(Settings.Language);
            str.SendInt(GraphicsUtil.EncodeColor(AppConfig.Instance.GetChatColor()));
            str.SendString(oldTitle);
            CheckError();
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌────────────────────┬────────┐
        #region ──┤ Search Thumbnails  ├──
        // └────────────────────┴────────┘

        // ***************************************************************************************
        public void GetThumbnailsForGroup(string groupname, int date, int off_start, int off_end,
            out int totalFiles, ReceiveThumbnailDlg receiveThumbnail, object receiveParam)
        {
            // A paged thumbnail request for one group: date, then the start and end offsets, then
            // the quality flags. totalFiles is read before the thumbnails, so the callback can be
            // given the total.
            Call("thumbnails_for_group");
            str.SendStringA(groupname);
            str.SendInt(date);
            str.SendInt(off_start);
            str.SendInt(off_end);
            SendThumbnailQualityCfg();
            CheckError();
            totalFiles = str.GetInt();
            GetThumbnails(receiveParam, receiveThumbnail, totalFiles);
        }

        // ***************************************************************************************
        public void GetThumbnailsForGroupVirtual(List<string> groupnames, int date, int off_start, int off_end,
            out int totalFiles, ReceiveThumbnailDlg receiveThumbnail, object receiveParam)
        {
            Call("thumbnails_for_group_v");
            // At most 50 group names are sent; SendGroupNames drops any beyond that.
            SendGroupNames(groupnames, 50);
            str.SendInt(date);
            str.SendInt(off_start);
            str.SendInt(off_end);
            SendThumbnailQualityCfg();
            CheckError();
            totalFiles = str.GetInt();
            GetThumbnails(receiveParam, receiveThumbnail, totalFiles);
        }

        // ***************************************************************************************
        public void GetThumbnailsForThread(long threadID, int index, int count,
            ReceiveThumbnailDlg receiveThumbnail, object receiveParam)
        {
            // Selects by thread, with a start index and a count instead of offsets. The total read
            // here is passed to every callback.
            Call("thumbnails_for_thread");
            str.SendLong(threadID);
            str.SendInt(index);
            str.SendInt(count);
            SendThumbnailQualityCfg();
            CheckError();
            int total = str.GetInt();
            GetThumbnails(receiveParam, receiveThumbnail, total);
        }

        // ***************************************************************************************
        public void SearchThumbnails(string searchText, int offStart, int offEnd,
            out int numTotalFound, ReceiveThumbnailDlg receiveThumbnail, object receiveParam)
        {
            // Unlike the group calls, this request sends the UI language after the quality flags.
            Call("search_images");
            str.SendString(searchText);
            str.SendInt(offStart);
            str.SendInt(offEnd);
            SendThumbnailQualityCfg();
            str.SendString(Settings.Language);
            CheckError();
            numTotalFound = str.GetInt();
            GetThumbnails(receiveParam, receiveThumbnail, numTotalFound);
        }

        // ***************************************************************************************
        private void SendThumbnailQualityCfg()
        {
            // send 2 bools to indicate video and letterbox cut config
            str.SendBool(false);
            str.SendBool(true);
        }

        // ***************************************************************************************
        private Thumbnail GetThumbnail(bool getContent)
        {
            // Fields are read in the exact order the server writes them. Reordering any read
            // shifts every later field and every record that follows.
            Thumbnail th = new Thumbnail();
            th.FileID = str.GetLong();
            th.Newsgroup = str.GetStringA();
            th.ThreadID = str.GetLong();
            th.FileName = str.GetString();
            th.Author = str.GetString();
            th.OrigWidth = str.GetInt();
            th.OrigHeight = str.GetInt();
            th.ThumbWidth = str.GetInt();
            th.ThumbHeight = str.GetInt();
            th.FileDate = str.GetDate();
            th.IsMovie = str.GetBool();
            th.TotalParts = str.GetInt();
            th.MessageID = str.GetStringA();
            th.Title = str.GetString();
            th.FileSize = str.GetInt();

            // Content is read only when requested, and it is capped at 50000 bytes. GetThumbnails
            // passes false and reads the image data in a second pass.
            if (getContent)
                th.Content = str.GetByteArray(50000);

            return th;
        }

        // ***************************************************************************************
        private void GetThumbnails(object receiveParam, ReceiveThumbnailDlg receiveThumbnail, int numTotal)
        {
            // The reply has two phases: first every thumbnail record without image data, then a
            // list of file ID and content pairs. This map links the second phase back to the
            // records from the first.
            Dictionary<long, Thumbnail> map = new Dictionary<long, Thumbnail>();

            while (str.GetBool())
            {
                Thumbnail thumbnail = GetThumbnail(false);
                // The callback is called once per record, together with the total. Returning false
                // stops the method at once.
                if (!receiveThumbnail(receiveParam, thumbnail, numTotal))
                    return;
                map[thumbnail.FileID] = thumbnail;
            }

            while (str.GetBool())
            {
                long fileID = str.GetLong();
                // Image data is read even when its ID is unknown, which keeps the stream aligned
                // for the next pair; such data is then dropped.
                byte[] content = str.GetByteArray(64000);

                Thumbnail th;
                if (map.TryGetValue(fileID, out th))
                {
                    th.Content = content;
                    // Known thumbnails are passed to the callback a second time, now with Content
                    // set. Example: with IDs 5 and 9 in phase one, the callback sees 5 and 9
                    // without data, then 5 and 9 again with data, in the server's order.
                    if (!receiveThumbnail(receiveParam, th, numTotal))
                        return;
                }
            }
        }

        // ***************************************************************************************
        public List<ThumbnailOverview> GetThumbnailOverview(string groupName)
        {
            // Overview for one group name. Each entry is read by the private parameterless
            // GetThumbnailOverview.
            Call("thumbnail_overview");
            str.SendStringA(groupName);
            CheckError();

            List<ThumbnailOverview> list = new List<ThumbnailOverview>();

            while (str.GetBool())
                list.Add(GetThumbnailOverview());

            return list;
        }

        // ***************************************************************************************
        public List<ThumbnailOverview> GetThumbnailOverviewVirtual(List<string> groupnames)
        {
            Call("thumbnail_overview_v");
            // Up to 50 group names are sent, with the same framing as the other virtual calls.
            SendGroupNames(groupnames, 50);
            CheckError();

            List<ThumbnailOverview> list = new List<ThumbnailOverview>();

            while (str.GetBool())
                list.Add(GetThumbnailOverview());

            return list;
        }

        // ***************************************************************************************
        private ThumbnailOverview GetThumbnailOverview()
        {
            // Object initializers run in textual order, so these properties are read in the same
            // sequence the server writes them. The initializers further down rely on the same
            // rule.
            return new ThumbnailOverview()
            {
                GroupID = str.GetLong(),
                Date = str.GetInt(),
                FileIDFirst = str.GetLong(),
                FileIDLast = str.GetLong(),
                NumFiles = str.GetInt()
            };
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌─────────────────┬────────┐
        #region ──┤ Files in thread ├──
        // └─────────────────┴────────┘

        // ***************************************************************************************
        public GroupOverview GetGroupOverview(string newsgroup)
        {
            Call("group_overview");
            str.SendStringA(newsgroup);
            CheckError();

            GroupOverview overview = new GroupOverview();
            overview.ExistsFiles = str.GetBool();
            overview.ExistsThumbnails = str.GetBool();

            // A third flag says whether the four counters follow. When it is false they are set to
            // zero, so callers always get a complete object.
            if (str.GetBool())
            {
                overview.GroupID = str.GetLong();
                overview.MessageIndex = str.GetLong();
                overview.NumFiles = str.GetLong();
                overview.NumThreads = str.GetLong();
            }
            else
            {
                overview.GroupID = 0L;
                overview.MessageIndex = 0L;
                overview.NumFiles = 0L;
                overview.NumThreads = 0L;
            }

            return overview;
        }

        // ***************************************************************************************
        public GroupThreadsResult GetGroupThreads(string groupname, string mode, long index, int count, bool sortDate)
        {
            // Mode, start index, count and date sort flag are sent after the group name, in this
            // order.
            Call("group_threads");
            str.SendStringA(groupname);
            str.SendStringA(mode);
            str.SendLong(index);
            str.SendInt(count);
            str.SendBool(sortDate);
            CheckError();

            // NumThreads, then LastThreadID, then the thread list are read in initializer order.
            // GetThreads also runs the rename check over the list.
            return new GroupThreadsResult()
            {
                NumThreads = str.GetInt(),
                LastThreadID = str.GetLong(),
                Threads = GetThreads()
            };
        }

        // ***************************************************************************************
        public GroupThreadsResult GetGroupThreadsVirtual(List<string> groupnames,
            string mode, long index, int count, bool sortDate)
        {
            Call("group_threads_v");
            // Same layout as GetGroupThreads, except that up to 50 group names are sent as a
            // flag-framed list.
            SendGroupNames(groupnames, 50);
            str.SendStringA(mode);
            str.SendLong(index);
            str.SendInt(count);
            str.SendBool(sortDate);
            CheckError();

            return new GroupThreadsResult()
            {
                NumThreads = str.GetInt(),
                LastThreadID = str.GetLong(),
                Threads = GetThreads()
            };
        }

        // ***************************************************************************************
        public List<Article> GetGroupFiles(string newsgroup, int index, int count, out int totalCount)
        {
            // totalCount is set before the request and then overwritten by the count at the start
            // of the reply.
            totalCount = 0;

            Call("group_files");
            str.SendStringA(newsgroup);
            str.SendInt(index);
            str.SendInt(count);
            CheckError();

            totalCount = str.GetInt();
            return GetArticleList();
        }

        // ***************************************************************************************
        private List<Article> GetArticleList()
        {
            // Shared reader for a flag-terminated list of articles.
            List<Article> retval = new List<Article>();

            while (str.GetBool())
                retval.Add(GetArticle());

            return retval;
        }

        // ***************************************************************************************
        private void SendGroupNames(List<string> groupnames, int max_groups)
        {
            // Example: 60 names give 50 pairs of a true flag and a name, then one false flag. An
            // empty list sends only the false flag.
            foreach (string s in ListUtil.First(max_groups, groupnames))
            {
                str.SendBool(true);
                str.SendStringA(s);
            }

            str.SendBool(false);
        }

        // ***************************************************************************************
        public List<ZalraDorGroup> SearchNewsgroups(string search)
        {
            Call("search_newsgroup");
            str.SendString(search);
            CheckError();

            List<ZalraDorGroup> results = new List<ZalraDorGroup>();

            while (str.GetBool())
                results.Add(GetNewsgroup());

            return results;
        }

        // ***************************************************************************************
        /**
         * Get special informations for the newsgroups specified in the argument groupnames.
         */
        public List<ZalraDorGroup> GetNewsgroupInfo(List<string> groupnames)
        {
            Call("newsgroup_info");

            // Unlike SendGroupNames, this loop sends every name, with no 50-name cap.
            foreach (string s in groupnames)
            {
                str.SendBool(true);
                str.SendStringA(s);
            }

            str.SendBool(false);
            CheckError();

            List<ZalraDorGroup> results = new List<ZalraDorGroup>();

            while (str.GetBool())
                results.Add(GetNewsgroup());

            return results;
        }

        // ***************************************************************************************
        private ZalraDorGroup GetNewsgroup()
        {
            ZalraDorGroup group = new ZalraDorGroup();
            // Read order matters here, as in GetThumbnail. SearchNewsgroups, GetNewsgroupInfo,
            // GetGroupList and GetPresetGroups all share this reader.
            group.Name = str.GetStringA();
            group.ID = str.GetLong();
            group.NumFiles = str.GetInt();
            group.NumThreads = str.GetInt();
            group.NumArticles = str.GetInt();
            group.Thumbnails = str.GetBool();
            group.Search = str.GetBool();
            group.LastUpdated = str.GetDate();
            group.NewsgroupType = str.GetStringA();

            int[] categories = null;
            // The category count arrives as a word, followed by that many word values. With a
            // count of 0, PresetCategoryIDs stays null rather than an empty array.
            int num_categories = str.GetWord();

            if (num_categories > 0)
                categories = new int[num_categories];

            for (int i = 0; i < num_categories; i++)
                categories[i] = str.GetWord();

            group.PresetCategoryIDs = categories;
            return group;
        }

        // ***************************************************************************************
        /**
         * Shows all files in a certain thread.
         */
        public List<Article> GetThreadFiles(long threadID, out Filegroup thread)
        {
            Call("thread_files");
            str.SendLong(threadID);
            CheckError();

            // thread stays null when the reply has no thread header. The file list is still read
            // afterwards.
            thread = null;
            if (str.GetBool())
            {
                thread = GetThread();
                ZalraDorThreadRename.CheckThread(thread);
            }

            List<Article> articles = new List<Article>();

            while (str.GetBool())
                articles.Add(GetArticle());

            // Duplicates are removed only after the whole list has been read, and the thread is
            // marked as seen once the reply has been consumed.
            articles = RemoveDuplicateArticles(articles);
            NntpUtil.MarkFilegroupAsSeen(thread);
            return articles;
        }

        // ***************************************************************************************
        private List<Article> RemoveDuplicateArticles(List<Article> articles)
        {
            // Keeps the first article for each pair of MessageID and size, and preserves the
            // order. Example: ("a", 100), ("a", 100), ("a", 200) keeps the first and the third.
            List<Article> res = new List<Article>();
            Set<string> map = new Set<string>();

            foreach (Article a in articles)
            {
                // Set.Add reports whether the key was new. The '|' separator keeps the ID and the
                // size apart in the combined key.
                if (map.Add(a.MessageID + '|' + a.Size))
                    res.Add(a);
            }

            return res;
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌──────────┬────────┐
        #region ──┤ Comments ├──
        // └──────────┴────────┘

        // ***************************************************************************************
        /**
         * Get list of all comments for a certain thread.
         */
        public List<Comment> GetComments(long threadID)
        {
            Call("get_comments");
            str.SendLong(threadID);
            CheckError();

            List<Comment> comments = new List<Comment>();

            while (str.GetBool())
                comments.Add(GetComment());

            return comments;
        }

        // ***************************************************************************************
        private Comment GetComment()
        {
            Comment comment = new Comment();

            // Scalar fields come first, in server order, followed by two flag-terminated lists.
            comment.CommentID = str.GetLong();
            comment.ThreadID = str.GetLong();
            comment.Author = str.GetString();
            comment.Text = str.GetString();
            comment.Language = str.GetString();
            comment.Rating = str.GetInt();
            comment.Created = str.GetDate();
            comment.UserColor = str.GetInt();
            comment.RatingImage = str.GetInt();
            comment.RatingAudio = str.GetInt();

            // Link-to-thread pairs: each link text is followed by a full thread record, which is
            // stored in Filegroups under that link. A repeated link keeps the last thread.
            while (str.GetBool())
            {
                string link = str.GetString();
                Filegroup filegroup = GetThread();
                comment.Filegroups[link] = filegroup;
            }

            // Spam links follow as a second list of plain strings.
            while (str.GetBool())
                comment.SpamLinks.Add(str.GetString());

            return comment;
        }

        // ***************************************************************************************
        public void CreateComment(Comment comment, bool sendChat)
        {
            Call("create_comment");
            // The comment's own ID is not sent. The thread ID alone says where the comment
            // belongs, and the remaining fields follow in this fixed order.
            str.SendLong(comment.ThreadID);
            str.SendString(comment.Text);
            str.SendString(comment.Author);
            str.SendString(comment.Language);
            str.SendInt(comment.Rating);
            str.SendBool(sendChat);
            str.SendInt(comment.UserColor);
            str.SendInt(comment.RatingImage);
            str.SendInt(comment.RatingAudio);
            CheckError();
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌───────────────────┬────────┐
        #region ──┤ Edit Indiv. Files ├──
        // └───────────────────┴────────┘

        // ***************************************************************************************
        /**
         * Comment: 'Deletes files.'
         */
        public void DeleteFiles(List<long> fileIDs)
        {
            // An empty list returns without contacting the server at all.
            if (fileIDs.Count == 0)
                return;

            Call("delete_files");

            foreach (long fileID in fileIDs)
            {
                // Each ID is preceded by a true flag and the list ends with false, the same
                // framing the server uses for its replies.
                str.SendBool(true);
                str.SendLong(fileID);
            }

            str.SendBool(false);
            CheckError();
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌─────────────────┬────────┐
        #region ──┤ Edit Threads   ├──
        // └─────────────────┴────────┘

        // ***************************************************************************************
        public void DeleteThread(long threadID)
        {
            Call("delete_thread");
            str.SendLong(threadID);
            CheckError();
        }

        // ***************************************************************************************
        public void BatchDeleteThread(long[] threadIDs)
        {
            // There is no empty check here: an empty array still sends a request that contains
            // only the closing false flag.
            Call("batch_delete_thread");

            foreach (long threadID in threadIDs)
            {
                str.SendBool(true);
                str.SendLong(threadID);
            }

            str.SendBool(false);
            CheckError();
        }

        // ***************************************************************************************
        /**
         * Joins several threads to form a single thread with the given title.
         */
        public void JoinThreads(long[] threadIDs, string threadName)
        {
            Call("join_threads");
            // A count-prefixed list of IDs, followed by the title of the joined thread.
            str.SendInt(threadIDs.Length);

            foreach (long threadID in threadIDs)
                str.SendLong(threadID);

            str.SendString(threadName);
            CheckError();
        }

        // ***************************************************************************************
        /**
         * Splits a thread: the given files are moved to a new thread with the given title.
         */
        public void SplitThread(long threadID, long[] fileIDs, string threadName)
        {
            // The original thread ID, then the count-prefixed files to move, then the new thread's
            // title.
            Call("split_thread");
            str.SendLong(threadID);
            str.SendInt(fileIDs.Length);
            foreach (long fileID in fileIDs)
                str.SendLong(fileID);
            str.SendString(threadName);
            CheckError();
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌───────────────────────────────┬───────────────────────────────┐
        #region ──┤ Files ├──
        // └───────────────────────────────┴───────────────────────────────┘

        // ***************************************************************************************
        public List<Article> GetArticles(long[] fileIDs)
        {
            // An empty array gives an empty list without any request.
            if (fileIDs.Length == 0)
                return new List<Article>();

            Call("get_files");

            foreach (long fileID in fileIDs)
            {
                str.SendBool(true);
                str.SendLong(fileID);
            }

            str.SendBool(false);
            CheckError();

            List<Article> list = new List<Article>();

            while (str.GetBool())
                list.Add(GetArticle());

            return list;
        }

        // ***************************************************************************************
        public byte[] GetNfoFile(long threadID)
        {
            Call("get_nfo");
            str.SendLong(threadID);
            CheckError();

            // A false flag means the thread has no NFO file, and null is returned. Otherwise the
            // content is capped at 1024 * 100 = 102400 bytes.
            if (!str.GetBool())
                return null;

            return str.GetByteArray(1024 * 100);
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌──────────────────────────────┬────────────────────────────────┐
        #region ──┤ Public Chat Functionality  ├──
        // └──────────────────────────────┴────────────────────────────────┘

        // ***************************************************************************************
        public string ChatSetNickname(string nickname)
        {
            // Sends the wanted nickname and the register-nickname setting, and returns the
            // nickname string from the reply.
            Call("chat_setnickname");
            str.SendString(nickname);
            str.SendBool(AppConfig.Instance.GetChatRegisterNickname());
            CheckError();
            return str.GetString();
        }

        // ***************************************************************************************
        public void ChatReceive(ChatMessageReceivedDlg received)
        {
            // A long-running receive loop with compression off. The request carries the nickname,
            // the room, the register setting, the invisible flag and the encoded color; the
            // invisible flag is true only when the user is a chat admin and has that option
            // enabled.
            Call("chat_receive", false);
            string nickname = ChatUtil.GetNickname();
            str.SendString(nickname);
            str.SendLong(ChatUtil.GetRoomID());
            str.SendBool(AppConfig.Instance.GetChatRegisterNickname());
            str.SendBool(Program.IsChatAdmin && AppConfig.Instance.GetChatAdminInvisible());
            str.SendInt(GraphicsUtil.EncodeColor(AppConfig.Instance.GetChatColor()));
            CheckError();

            // When the server replies with a different nickname, it is stored through ChatUtil so
            // that later requests use it.
            string newNickname = str.GetString();
            if (newNickname != nickname)
                ChatUtil.SetNickname(newNickname);

            // Messages keep arriving until the server sends false or the callback returns false.
            while (str.GetBool())
            {
                ChatMessage msg = GetChatMessage();

                // Ping messages are answered with "pong" and flushed at once, in the middle of the
                // reply, before the callback sees the ping.
                if (msg.MessageType == ChatMessage.MessageTypeEnum.PingPong)
                {
                    str.SendString("pong");
                    str.Flush();
                }

                if (!received(msg))
                    return;
            }
        }

        // ***************************************************************************************
        public ChatBannedStatus ChatSendMessage(string message)
        {
            // Send and receive timeouts drop to ten seconds for this call. They keep that value
            // for later calls on this instance, because nothing resets them.
            client.SetSendTimeout(10000);
            client.SetReceiveTimeout(10000);
            Call("chat_send", false);
            str.SendString(message);
            str.SendLong(ChatUtil.GetRoomID());
            XColor color = AppConfig.Instance.GetChatColor();
            // The color is sent as three separate ints here, while the other chat calls send one
            // int from GraphicsUtil.EncodeColor.
            str.SendInt(color.R);
            str.SendInt(color.G);
            str.SendInt(color.B);
            CheckError();
            // True means no ban, and null is returned. False is followed by the ban end date and a
            // comment.
            if (str.GetBool())
                return null;

            return new ChatBannedStatus()
            {
                BannedUntil = str.GetDate(),
                Comment = str.GetString()
            };
        }

        // ***************************************************************************************
        public bool ChatSendPrivateMessage(string message, string toUser)
        {
            // Uses the same ten-second timeouts as ChatSendMessage. The result is the single flag
            // the server sends back.
            client.SetSendTimeout(10000);
            client.SetReceiveTimeout(10000);
            Call("chat_private_msg", false);
            str.SendString(message);
            str.SendString(toUser);
            str.SendInt(GraphicsUtil.EncodeColor(AppConfig.Instance.GetChatColor()));
            CheckError();
            return str.GetBool();
        }

        // ***************************************************************************************
        private ChatMessage GetChatMessage()
        {
            ChatMessage msg = new ChatMessage();
            // The common header of every message type. The type number is cast straight to the
            // enum.
            msg.MessageType = (ChatMessage.MessageTypeEnum)str.GetInt();
            msg.Message = str.GetString();
            msg.User = str.GetString();
            msg.UserIsAdmin = str.GetBool();
            msg.RoomID = str.GetLong();

            // The color ints are always read to stay in step with the stream, but they are applied
            // only when chat colors are enabled in the config. Otherwise IsColor and Color keep
            // their defaults.
            int r = str.GetInt();
            int g = str.GetInt();
            int b = str.GetInt();

            if (AppConfig.Instance.GetUseChatColors())
            {
                msg.IsColor = true;
                msg.Color = XColor.FromArgb(r, g, b);
            }

            // read spamlinks

            while (str.GetBool())
            {
                // SpamLinks is created only for the first link, so it is null when the message has
                // none.
                if (msg.SpamLinks == null)
                    msg.SpamLinks = new Set<string>();
                msg.SpamLinks.Add(str.GetString());
            }

            // read extra user data

            if (msg.MessageType == ChatMessage.MessageTypeEnum.UserList)
            {
                List<ChatUser> users = new List<ChatUser>();

                while (str.GetBool())
                {
                    // The check runs before each add, so up to 100001 users are accepted and the
                    // next one throws.
                    if (users.Count > 100000)
                        throw new Exception("Invalid number of users.");

                    string nick = str.GetString();
                    bool admin = str.GetBool();
                    users.Add(new ChatUser(nick, admin));
                }

                msg.UserList = users.ToArray();
            }
            else if (msg.MessageType == ChatMessage.MessageTypeEnum.BanVote)
            {
                // A ban vote carries the vote ID, the target user and a time, then a history of
                // earlier messages. The history is read by calling GetChatMessage recursively, so
                // each nested message has the full layout, including its own type-specific part.
                msg.VoteID = str.GetLong();
                msg.VoteBanUser = str.GetString();
                msg.VoteTime = str.GetInt();

                List<ChatMessage> messageHistory = new List<ChatMessage>();

                while (str.GetBool())
                    messageHistory.Add(GetChatMessage());

                msg.VoteMessageHistory = messageHistory.ToArray();
            }
            else if (msg.MessageType == ChatMessage.MessageTypeEnum.Comment)
            {
                // A comment notice carries the thread ID, title, user, rating and text, followed
                // by a full thread record.
                msg.CommentThreadID = str.GetLong();
                msg.CommentThreadTitle = str.GetString();
                msg.CommentUser = str.GetString();
                msg.CommentRating = str.GetInt();
                msg.CommentText = str.GetString();
                msg.CommentThread = GetThread();
            }
            else if (msg.MessageType == ChatMessage.MessageTypeEnum.Message)
            {
                // Plain messages may carry link-to-thread pairs. The map is created lazily and
                // stays null when there are none.
                while (str.GetBool())
                {
                    string link = str.GetString();
                    Filegroup filegroup = GetThread();
                    if (msg.LinkToThread == null)
                        msg.LinkToThread = new Map<string, Filegroup>();
                    msg.LinkToThread[link] = filegroup;
                }
            }
            else if (msg.MessageType == ChatMessage.MessageTypeEnum.RenameFilegroup)
                msg.RenameFilegroup = GetThread();

            return msg;
        }

        // ***************************************************************************************
        public void ChatBanUser(string nickname, int days, string comment,
            bool banInvisible, bool userInvisible)
        {
            // Days, comment and two invisibility flags follow the nickname, in this order.
            Call("chat_ban_user");
            str.SendString(nickname);
            str.SendInt(days);
            str.SendString(comment);
            str.SendBool(banInvisible);
            str.SendBool(userInvisible);
            CheckError();
        }

        // ***************************************************************************************
        public void ChatBanVoteRequest(string srcNickname, string dstNickname)
        {
            Call("chat_request_ban");
            str.SendString(srcNickname);
            str.SendString(dstNickname);
            CheckError();
        }

        // ***************************************************************************************
        public void ChatBanSendVote(long voteID, bool ban)
        {
            Call("chat_vote_ban");
            str.SendLong(voteID);
            str.SendBool(ban);
            CheckError();
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌──────────────────────┬────────────────────────────────────────┐
        #region ──┤ Backend Functionality └──
        // └──────────────────────┴────────────────────────────────────────┘

        // ***************************************************************************************
        private List<Filegroup> GetThreads()
        {
            // Reads a flag-terminated thread list, then runs the rename check over the whole list
            // once it is complete.
            List<Filegroup> threads = new List<Filegroup>();

            while (str.GetBool())
                threads.Add(GetThread());

            ZalraDorThreadRename.CheckThreadList(threads);
            return threads;
        }

        // ***************************************************************************************
        private Filegroup GetThread()
        {
            Filegroup filegroup = new Filegroup();

            filegroup.FilegroupID = str.GetLong();
            // MessageID is set to the numeric ID as text; for example, ID 1234 gives "1234".
            filegroup.MessageID = filegroup.FilegroupID.ToString();

            string title = str.GetString();
            // Title and NiceTitle start out with the same server text. The rename checks in the
            // callers run after this reader returns.
            filegroup.Title = title;
            filegroup.NiceTitle = title;
            filegroup.Size = str.GetLong();
            filegroup.CountFiles = str.GetInt();
            filegroup.LastDate = str.GetDate();
            filegroup.Newsgroup = str.GetStringA();
            filegroup.IsIndex = str.GetBool();
            filegroup.IsNfo = str.GetBool();
            filegroup.ThreadType = str.GetInt();
            filegroup.NumComments = str.GetInt();
            filegroup.AvgRating = str.GetInt();
            filegroup.Flags = str.GetInt();

            return filegroup;
        }

        // ***************************************************************************************
        private Article GetArticle()
        {
            ZalraDorArticle article = new ZalraDorArticle();
            article.FileID = str.GetLong();
            // The subject is passed through CleanupArticleSubject.Filter before it is stored. The
            // size arrives as a long and is narrowed to int.
            article.Subject = CleanupArticleSubject.Filter(str.GetString());
            article.Author = str.GetString();
            article.Size = (int)str.GetLong();
            article.Date = str.GetDate();
            article.TotalParts = str.GetInt();
            article.MessageID = str.GetStringA();
            article.Newsgroup = str.GetStringA();
            article.ThreadID = str.GetLong();
            article.SetIsComplete(str.GetBool());
            article.IsUploadFile = str.GetBool();
            return article;
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌─────────────────┬────────────────────────────────────────────┐
        #region ──┤ Auto reporting └──
        // └─────────────────┴────────────────────────────────────────────┘

        // ***************************************************************************************
        public void GetLog(LogEntryDlg logListener)
        {
            // A sixty-second receive timeout allows for waiting on log entries. It stays in effect
            // for later calls on this instance.
            client.SetReceiveTimeout(60000);
            Call("log", false);
            CheckError();

            LogEntry entry;

            // The do-while reads at least one entry before the listener is asked. The reply has no
            // end marker, so reading goes on for as long as the listener returns true.
            do
            {
                entry = new LogEntry();
                entry.Message = str.GetString();
                entry.IsError = str.GetBool();

                if (entry.IsError)
                {
                    entry.ErrMessage = str.GetString();
                    entry.ErrType = str.GetString();
                    entry.ErrStacktrace = str.GetString();
                }
            }
            while (logListener(entry));
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────

        // ***************************************************************************************
        public void GetGroupList(NntpProtocol.GroupReceiver getGroup)
        {
            // Each group is converted with ToNewsgroup and passed to the receiver as soon as it is
            // read.
            Call("group_list");
            CheckError();

            while (str.GetBool())
            {
                ZalraDorGroup group = GetNewsgroup();
                getGroup(group.ToNewsgroup());
            }
        }

        // ┌───────────────┬────────────────────────────────────────────────┐
        #region ──┤ Server Speeds └──
        // └───────────────┴────────────────────────────────────────────────┘

        // ***************************************************************************************
        public List<NewsServer> GetServerList(out int speedParam)
        {
            // speedParam gets 100 before the request; the real value arrives only at the very end
            // of the reply.
            speedParam = 100;

            Call("server_list");
            CheckError();

            List<NewsServer> servers = new List<NewsServer>();

            while (str.GetBool())
                servers.Add(GetNewsServer());

            // The second part of the reply lists addresses by server ID. This map lets each
            // address find its server.
            Map<long, NewsServer> id_server = new Map<long, NewsServer>();

            foreach (NewsServer server in servers)
                id_server[server.ID] = server;

            while (str.GetBool())
            {
                string host = str.GetString();
                long sid = str.GetLong();
                // An int the method does not use sits between the server ID and the port; it is
                // read and dropped to keep the stream aligned.
                str.GetInt();
                int port = str.GetInt();
                NewsServer server = id_server[sid];

                // When the lookup gives null, the address is skipped. Each address that is added
                // also updates that server's connection ID.
                if (server != null)
                {
                    server.Addresses.Add(new NewsServer.Address(host, port));
                    server.UpdateConnectionID();
                }
            }

            // The speed parameter is the last value in the reply and replaces the default of 100.
            speedParam = str.GetInt();
            return servers;
        }

        // ***************************************************************************************
        public long GetServerForNewsgroup(string newsgroup)
        {
            Call("server_for_newsgroup");
            str.SendString(newsgroup);
            CheckError();
            return str.GetLong();
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────

        // ***************************************************************************************
        private NewsServer GetNewsServer()
        {
            NewsServer server = new NewsServer();
            server.ID = str.GetLong();
            server.Name = str.GetString();
            server.AccountTest = str.GetBool();
            server.LimitError = str.GetBool();
            server.LoginAvi = str.GetBool();
            server.LoginPrefix = str.GetString();
            server.LoginPostfix = str.GetString();
            // Negative weights are clamped to zero; for example, -5 becomes 0.
            server.Weight = Math.Max(0, str.GetInt());
            server.SelectGroup = str.GetBool();
            server.Flatrate = str.GetBool();
            server.ClientHeaders = str.GetBool();
            server.ClientPosting = str.GetBool();
            server.UploadServer = str.GetBool();
            // The connection ID is computed here once, and again in GetServerList for each address
            // that is added.
            server.UpdateConnectionID();
            return server;
        }

        // ┌─────────────────────┬─────────────────────────────────────────┐
        #region ──┤ Preset Groups └──
        // └─────────────────────┴─────────────────────────────────────────┘

        // ***************************************************************************************
        public Map<int, List<ZalraDorGroup>> GetPresetGroups(List<int> categoryIDs, int numNewsgroups)
        {
            // Category IDs are sent flag-framed, followed by numNewsgroups.
            Call("preset_groups");

            foreach (int categoryID in categoryIDs)
            {
                str.SendBool(true);
                str.SendInt(categoryID);
            }

            str.SendBool(false);
            str.SendInt(numNewsgroups);
            CheckError();

            Map<int, List<ZalraDorGroup>> map = new Map<int, List<ZalraDorGroup>>();

            // The reply groups newsgroups by category ID. Each category brings its own
            // flag-terminated list, and a repeated ID replaces the earlier list.
            while (str.GetBool())
            {
                int id = str.GetInt();
                List<ZalraDorGroup> groups = new List<ZalraDorGroup>();

                while (str.GetBool())
                    groups.Add(GetNewsgroup());

                map[id] = groups;
            }

            return map;
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────

        // ***************************************************************************************
        public AccountStatusEnum GetAccountStatus(out long bytesLeft, out bool canRename)
        {
            // bytesLeft is preset to -1 before the request.
            bytesLeft = -1L;
            Call("account_status");
            str.SendString(Settings.PartnerID);
            str.SendString(Settings.PartnerType.ToString());
            CheckError();
            // Status, bytes left, rename right, flatrate flag, mode and the three partner strings
            // are read in the server's order.
            AccountStatusEnum accountStatus = (AccountStatusEnum)str.GetInt();
            bytesLeft = str.GetLong();
            canRename = str.GetBool();
            bool flatrare = str.GetBool();
            string mode = str.GetString();
            string linkTitle = str.GetString();
            string linkURL = str.GetString();
            string windowTitle = str.GetString();

            // debug
            ClientTest ct = ClientTest.Instance;
            // The ClientTest switches override the server's values before they are compared with
            // the config, so test values also flow into the saved config and the events below.
            // With TestAccountStatus set, a DownloadLimit status also forces bytesLeft to 0.
            if (ct.TestAccountStatus)
            {
                accountStatus = ct.AccountStatus;
                if (accountStatus == AccountStatusEnum.DownloadLimit)
                    bytesLeft = 0L;
            }
            if (ct.TestNoFlatrate)
                flatrare = false;
            if (ct.TestNoAdmin)
                mode = "user";
            if (ct.TestFreezoneAdmin)
                mode = "freezone_admin";
            if (ct.TestNoRename)
                canRename = false;

            // check if config changed
            bool save = false;

            // Each setting is written to the config before its event fires, so listeners read the
            // new value. A single Save at the end covers every change.
            if (flatrare != AppConfig.Instance.GetFlatrateEnabled())
            {
                AppConfig.Instance.SetFlatrateEnabled(flatrare);
                AppEvents.FireFlatrateChanged();
                save = true;
            }

            // The three partner fields are replaced together when any one of them differs.
            if (linkTitle != AppConfig.Instance.GetPartnerLinkTitle() ||
                linkURL != AppConfig.Instance.GetPartnerLinkURL() ||
                windowTitle != AppConfig.Instance.GetPartnerWindowTitle())
            {
                AppConfig.Instance.SetPartnerLinkTitle(linkTitle);
                AppConfig.Instance.SetPartnerLinkURL(linkURL);
                AppConfig.Instance.SetPartnerWindowTitle(windowTitle);
                AppEvents.FirePartnerInfoChanged();
                save = true;
            }

            // A changed mode also updates the program's admin permissions at once.
            if (AppConfig.Instance.GetMode() != mode)
            {
                AppConfig.Instance.SetMode(mode);
                Program.SetAdminPermissions(mode);
                save = true;
            }

            // Trial expiry is derived from the status. Only TrialExpired sets it to true, and any
            // other status clears a stored true.
            bool trialExpired = (accountStatus == AccountStatusEnum.TrialExpired);
            if (AppConfig.Instance.IsTrialExpired() != trialExpired)
            {
                AppConfig.Instance.SetTrialExpired(trialExpired);
                save = true;
            }

            if (save)
                AppConfig.Instance.Save();

            return accountStatus;
        }

        // ***************************************************************************************
        public void GetPartnerInfo()
        {
            // Uses the same partner-field check as GetAccountStatus, but here the config is saved
            // before the event fires.
            Call("pp_info");
            str.SendString(Settings.PartnerID);
            str.SendString(Settings.PartnerType.ToString());
            CheckError();

            string linkTitle = str.GetString();
            string linkURL = str.GetString();
            string windowTitle = str.GetString();

            // check if config changed
            if (linkTitle != AppConfig.Instance.GetPartnerLinkTitle() ||
                linkURL != AppConfig.Instance.GetPartnerLinkURL() ||
                windowTitle != AppConfig.Instance.GetPartnerWindowTitle())
            {
                AppConfig.Instance.SetPartnerLinkTitle(linkTitle);
                AppConfig.Instance.SetPartnerLinkURL(linkURL);
                AppConfig.Instance.SetPartnerWindowTitle(windowTitle);
                AppConfig.Instance.Save();
                AppEvents.FirePartnerInfoChanged();
            }
        }

        // ┌───────────────┬────────────────────────────────────────────────┐
        #region ──┤ Misc Commands └──
        // └───────────────┴────────────────────────────────────────────────┘

        // ***************************************************************************************
        public string GetServerVersion()
        {
            Call("about");
            CheckError();
            return str.GetString();
        }

        // ***************************************************************************************
        /**
         * Deletes a comment by comment id.
         */
        public void DeleteComment(long commentID)
        {
            Call("delete_comment");
            str.SendLong(commentID);
            CheckError();
        }

        // ***************************************************************************************
        /**
         * Comment: 'Marks a comment as spam.'
         */
        public void BanComment(long commentID)
        {
            Call("ban_comment");
            str.SendLong(commentID);
            CheckError();
        }

        // ***************************************************************************************
        public int GetNumChatUsers()
        {
            // Uses Settings.ChatRoomID, while the other chat calls take the room from
            // ChatUtil.GetRoomID.
            Call("chat_num_users", false);
            str.SendLong(Settings.ChatRoomID);
            CheckError();
            return str.GetInt();
        }

        // ***************************************************************************************
        public void NotifyFileNotFound(List<long> fileIDs)
        {
            Call("notify_file_not_found");

            foreach (long fileID in fileIDs)
            {
                str.SendBool(true);
                str.SendLong(fileID);
            }

            str.SendBool(false);
            CheckError();
        }

        // ***************************************************************************************
        public TestResultEnum Test()
        {
            Call("test");
            // The server is expected to echo the text back. The echo is checked before the account
            // flag, so Failed takes precedence over AccountInvalid.
            str.SendString("hello world");
            CheckError();
            string hello_str = str.GetString();
            bool access_account = str.GetBool();

            if (hello_str != "hello world")
                return TestResultEnum.Failed;

            if (!access_account)
                return TestResultEnum.AccountInvalid;

            return TestResultEnum.Success;
        }

        // ***************************************************************************************
        public void FilegroupExists(long[] filegroupIDs, out Set<long> missingIDs, out Set<long> existingIDs)
        {
            // Both sets are created before the request, so they exist even when the reply lists
            // nothing. IDs the server leaves out of its reply end up in neither set.
            missingIDs = new Set<long>();
            existingIDs = new Set<long>();
            Call("filegroup_exists");

            foreach (long filegroupID in filegroupIDs)
            {
                str.SendBool(true);
                str.SendLong(filegroupID);
            }

            str.SendBool(false);
            CheckError();

            while (str.GetBool())
            {
                long id = str.GetLong();
                bool exists = str.GetBool();

                if (exists)
                    existingIDs.Add(id);
                else
                    missingIDs.Add(id);
            }
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌──────────────────────┬────────────────────────────────────────┐
        #region ──┤ Connection Lifecycle └──
        // └──────────────────────┴────────────────────────────────────────┘

        // ***************************************************************************************
        public void Close()
        {
            // The stream is closed first, then the socket. Errors on either close are swallowed
            // and the fields are set to null, so a second Close does nothing.
            if (str != null)
            {
                try { str.Close(); }
                catch (Exception) { }
                str = null;
            }

            if (client != null)
            {
                try { client.Close(); }
                catch (Exception) { }
                client = null;
            }
        }

        // ***************************************************************************************
        public void Dispose()
        {
            // Dispose only calls Close, so using blocks and explicit Close calls share one
            // teardown path.
            Close();
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌───────────────────────┬───────────────────────────────────────┐
        #region ──┤ Nachrichtenbeobachter └───
        // └───────────────────────┴───────────────────────────────────────┘

        // ***************************************************************************************
        public WatchConfig WatchGetCfg()
        {
            Call("watch_get_cfg");
            CheckError();
            return ReceiveWatchConfig();
        }

        // ***************************************************************************************
        public void WatchSetCfg(WatchConfig cfg)
        {
            Call("watch_set_cfg");
            SendWatchConfig(cfg);
            CheckError();
        }

        // ***************************************************************************************
        private WatchConfig ReceiveWatchConfig()
        {
            // The fields are read in initializer order, which matches the order SendWatchConfig
            // writes them.
            return new WatchConfig()
            {
                Language = str.GetString(),
                MailAddress = str.GetString(),
                MailDaily = str.GetBool(),
                MailTime = str.GetInt(),
                NotifyMail = str.GetBool()
            };
        }

        // ***************************************************************************************
        private void SendWatchConfig(WatchConfig cfg)
        {
            // Written in the same order that ReceiveWatchConfig reads, so a config that is read
            // and written back keeps its fields aligned.
            str.SendString(cfg.Language);
            str.SendString(cfg.MailAddress);
            str.SendBool(cfg.MailDaily);
            str.SendInt(cfg.MailTime);
            str.SendBool(cfg.NotifyMail);
        }

        // ***************************************************************************************
        public void WatchSet(Watch watch)
        {
            // The watch ID is written here and again as the first field of SendWatch. The ID from
            // the reply is then stored back on the object, so a new watch picks up the ID the
            // server returns.
            Call("watch_set");
            str.SendLong(watch.WatchID);
            SendWatch(watch);
            CheckError();
            watch.WatchID = str.GetLong();
        }

        // ***************************************************************************************
        private Watch ReceiveWatch()
        {
            // Read in initializer order, the mirror image of SendWatch.
            return new Watch()
            {
                WatchID = str.GetLong(),
                Name = str.GetString(),
                QueryStr = str.GetString(),
                Category = str.GetString(),
                Enabled = str.GetBool(),
                MaxResults = str.GetInt(),
                ValidUntil = str.GetDate()
            };
        }

        // ***************************************************************************************
        private void SendWatch(Watch watch)
        {
            str.SendLong(watch.WatchID);
            str.SendString(watch.Name);
            str.SendString(watch.QueryStr);
            str.SendString(watch.Category);
            str.SendBool(watch.Enabled);
            str.SendInt(watch.MaxResults);
            str.SendDate(watch.ValidUntil);
        }

        // ***************************************************************************************
        private void SendWatchList(List<Watch> watchList)
        {
            foreach (Watch watch in watchList)
            {
                str.SendBool(true);
                SendWatch(watch);
            }

            str.SendBool(false);
        }

        // ***************************************************************************************
        private List<Watch> ReceiveWatchList()
        {
            // Reads flag-framed watches until the server's false marker.
            List<Watch> list = new List<Watch>();

            while (str.GetBool())
                list.Add(ReceiveWatch());

            return list;
        }

        // ***************************************************************************************
        public List<Watch> WatchList()
        {
            Call("watch_list");
            CheckError();
            return ReceiveWatchList();
        }

        // ***************************************************************************************
        public void WatchDelete(long watchID)
        {
            Call("watch_delete");
            str.SendLong(watchID);
            CheckError();
        }

        // ***************************************************************************************
        public List<WatchResult> WatchResults(bool onlyNew, bool resetNew)
        {
            Call("watch_results");
            str.SendBool(onlyNew);
            str.SendBool(resetNew);
            CheckError();

            List<WatchResult> results = new List<WatchResult>();

            while (str.GetBool())
            {
                // Each watch in the reply is followed by its own thread list, and the result
                // flattens this into one entry per watch and thread. Example: watch A with 3
                // threads and watch B with none give 3 results, all for A.
                Watch watch = ReceiveWatch();

                foreach (Filegroup filegroup in GetThreads())
                {
                    WatchResult result = new WatchResult();
                    result.Watch = watch;
                    result.Thread = filegroup;
                    results.Add(result);
                }
            }

            return results;
        }

        // ***************************************************************************************
        public List<ActionLog> GetLogEntries()
        {
            Call("log_entries");
            CheckError();

            List<ActionLog> list = new List<ActionLog>();

            while (str.GetBool())
                list.Add(GetLogEntry());

            return list;
        }

        // ***************************************************************************************
        private ActionLog GetLogEntry()
        {
            // The ActionLog fields are read in initializer order. Action is read with GetStringA,
            // while the three Param fields use GetString.
            return new ActionLog()
            {
                ID = str.GetLong(),
                Action = str.GetStringA(),
                Created = str.GetDate(),
                Param1 = str.GetString(),
                Param2 = str.GetString(),
                Param3 = str.GetString(),
                ThreadID = str.GetLong(),
                FileID = str.GetLong(),
                GroupID = str.GetLong(),
                UserID = str.GetLong()
            };
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────

        // ***************************************************************************************
        public void UndoActions(List<long> actionIDs)
        {
            Call("undo_actions");

            foreach (long actionID in actionIDs)
            {
                str.SendBool(true);
                str.SendLong(actionID);
            }

            str.SendBool(false);
            CheckError();
        }

        // ***************************************************************************************
        public void UndoActionsForUser(long userID)
        {
            Call("undo_actions_user");
            str.SendLong(userID);
            CheckError();
        }

        // ***************************************************************************************
        public void SetAllowRename(long userID, bool allowRename)
        {
            Call("set_allow_rename");
            str.SendLong(userID);
            str.SendBool(allowRename);
            CheckError();
        }

        // ***************************************************************************************
        public void DeleteActionLog()
        {
            Call("delete_action_log");
            CheckError();
        }

        // ***************************************************************************************
        public UpdateVersionInfo UpdateCheck(UpdateCheckMode mode)
        {
            // The update check runs with compression off. A false flag after CheckError means the
            // reply carries no version info, and null is returned.
            Call("update_check", false);
            SendUpdateClientInfo(mode);
            CheckError();

            if (!str.GetBool())
                return null;

            return GetUpdateVersionInfo();
        }

        // ***************************************************************************************
        private UpdateVersionInfo GetUpdateVersionInfo()
        {
            UpdateVersionInfo info = new UpdateVersionInfo();
            // The changes text arrives as language and text pairs until a false flag. The
            // remaining fields follow after the list.
            info.Version = str.GetString();
            info.ReleaseType = (ReleaseType)str.GetInt();

            while (str.GetBool())
            {
                string language = str.GetString();
                string text = str.GetString();
                info.SetChangesForLanguage(language, text);
            }

            info.UpdateURL = str.GetString();
            info.SetupSize = str.GetInt();
            info.UpdateOnlyIfOlder = str.GetString();
            info.Created = str.GetDate();
            info.LastModified = str.GetDate();
            info.Variant = (ProgramVariant)str.GetInt();
            return info;
        }

        // ***************************************************************************************
        private void SendUpdateClientInfo(UpdateCheckMode mode)
        {
            // For test, user-requested and forced checks, the fixed string "1.00" replaces the
            // installed version. Every other mode sends the real program version.
            string version = PlatformSpecific.Instance.GetProgramVersion();

            if (mode == UpdateCheckMode.UpdateTest ||
                mode == UpdateCheckMode.UserRequest ||
                mode == UpdateCheckMode.Forced)
            {
                version = "1.00";
            }

            // Beta builds are requested when the config allows them, or when the mode is
            // UserRequest or Forced. UpdateTest on its own does not request them.
            bool fetchBeta = AppConfig.Instance.GetInstallBetaVersions() ||
                mode == UpdateCheckMode.UserRequest ||
                mode == UpdateCheckMode.Forced;

            str.SendString(version);
            str.SendBool(fetchBeta);
            str.SendBool(Program.IsAdmin);
            str.SendString(Settings.Language);
            str.SendInt((int)PlatformSpecific.Instance.GetProgramVariant());
        }

        // ***************************************************************************************
        public byte[] UpdateDownload(UpdateProgressDlg progress, UpdateCheckMode mode, out UpdateVersionInfo info)
        {
            // info stays null until the version header is read, so callers get null when the reply
            // has no update.
            info = null;
            Call("update_download", false);
            SendUpdateClientInfo(mode);
            CheckError();

            if (!str.GetBool())
                return null;

            info = GetUpdateVersionInfo();

            // Progress is reported as 0 once the version info is known.
            if (progress != null) progress(info, 0);
            MemoryStream mem = new MemoryStream();
            int bytesReceived = 0;

            while (str.GetBool())
            {
                byte[] data = str.GetByteArray(1000000);
                mem.Write(data, 0, data.Length);
                bytesReceived += data.Length;

                if (progress != null)
                {
                    // The percentage of SetupSize is computed in long to avoid int overflow, with
                    // a divisor of at least 1. Example: 250000 of 1000000 bytes gives 25. With a
                    // SetupSize of 0 the divisor is 1, and the result is capped at 100.
                    int prog = (int)((long)bytesReceived * 100 / Math.Max(info.SetupSize, 1));
                    prog = Math.Min(prog, 100);
                    progress(info, prog);
                }
            }

            if (progress != null) progress(info, 100);
            mem.Close();

            byte[] setup = mem.ToArray();
            // The assembled bytes must match SetupSize exactly; otherwise the download fails with
            // an exception.
            if (setup.Length != info.SetupSize)
                throw new Exception("File is incomplete");

            return setup;
        }

        // ***************************************************************************************
        public List<UpdateVersionInfo> ReleaseList(string password)
        {
            Call("release_list");
            str.SendString(password);
            CheckError();

            List<UpdateVersionInfo> versions = new List<UpdateVersionInfo>();

            while (str.GetBool())
            {
                // Each release is read by the same GetUpdateVersionInfo reader used by the update
                // check.
                versions.Add(GetUpdateVersionInfo());
            }

            return versions;
        }

        // ***************************************************************************************
        public void ReleaseDelete(string password, string version, ProgramVariant variant)
        {
            // The version string and the variant number together name the release to remove.
            Call("release_delete");
            str.SendString(password);
            str.SendString(version);
            str.SendInt((int)variant);
            CheckError();
        }

        // ***************************************************************************************
        public void ReleaseUpdate(string password, UpdateVersionInfo inf, byte[] setup)
        {
            Call("release_update");
            str.SendString(password);
            str.SendString(inf.Version);
            str.SendInt((int)inf.ReleaseType);
            
            // The changes text is sent as flag-framed language and text pairs, mirroring what
            // GetUpdateVersionInfo reads.
            foreach (string lang in inf.GetLanguages())
            {
                str.SendBool(true);
                str.SendString(lang);
                str.SendString(inf.GetChangesForLanguage(lang));
            }
            
            str.SendBool(false);
            str.SendString(inf.UpdateURL);
            str.SendString(inf.UpdateOnlyIfOlder);
            str.SendInt((int)inf.Variant);

            // With setup data, a true flag and the total length are sent, then chunks of at most
            // 64000 bytes, each after a true flag, and a closing false. Example: 150000 bytes go
            // out as 64000, 64000 and 22000. Without data, a single false flag is sent.
            if (setup != null)
            {
                str.SendBool(true);
                str.SendInt(setup.Length);

                for (int i = 0; ;)
                {
                    // The loop has no condition and ends when the remaining length reaches zero,
                    // so an empty array sends the length 0 and no chunks.
                    int len = Math.Min(64000, setup.Length - i);
                    if (len <= 0) break;
                    str.SendBool(true);
                    str.SendByteArray(setup, i, len);
                    i += len;
                }

                str.SendBool(false);
            }
            else
            {
                str.SendBool(false);
            }

            CheckError();
        }

        // ***************************************************************************************
        public string[] QueryRarPassword(string fileHash)
        {
            Call("rarpwd_query_list");
            str.SendString(fileHash);
            CheckError();

            List<string> pwds = new List<string>();

            // Collects the flag-framed password strings for the hash into an array.
            while (str.GetBool())
                pwds.Add(str.GetString());

            return pwds.ToArray();
        }

        // ***************************************************************************************
        public void SendRarPassword(string fileHash, string pwd)
        {
            Call("rarpwd_send");
            str.SendString(fileHash);
            str.SendString(pwd);
            CheckError();
        }

        // ***************************************************************************************
        public List<UpdateStat> GetUpdateStat()
        {
            Call("update_stat");
            CheckError();

            List<UpdateStat> list = new List<UpdateStat>();

            while (str.GetBool())
            {
                // Each entry is a version string followed by its count.
                UpdateStat stat = new UpdateStat();
                stat.Version = str.GetString();
                stat.Count = str.GetInt();
                list.Add(stat);
            }

            return list;
        }

        // ***************************************************************************************
        public string ChatGetWelcomeMessage()
        {
            Call("chat_get_welcome");
            // The room comes from ChatUtil.GetRoomID, the same source used by the chat send and
            // set-welcome calls.
            str.SendLong(ChatUtil.GetRoomID());
            CheckError();
            return str.GetString();
        }

        // ***************************************************************************************
        public void ChatSetWelcomeMessage(string msg)
        {
            Call("chat_set_welcome");
            str.SendLong(ChatUtil.GetRoomID());
            str.SendString(msg);
            CheckError();
        }

        // ***************************************************************************************
        public bool SetChatAdmin(string nickname)
        {
            Call("chat_set_admin");
            str.SendString(nickname);
            CheckError();
            return str.GetBool();
        }

        // ***************************************************************************************
        /**
         * Gets detailed information about an user account. 
         * Returns null if the user was not found.
         */
        public AdminAccountInfo GetAccount(string login)
        {
            Call("get_account");
            str.SendString(login);
            CheckError();

            // A false flag means no account was found, and null is returned.
            if (!str.GetBool())
                return null;

            // Initializer order fixes the read order of all 16 fields, from Login to
            // BytesRemaining.
            return new AdminAccountInfo()
            {
                Login = str.GetString(),
                FoundDatabase = str.GetBool(),
                AllowRenameFilegroups = str.GetBool(),
                AllowThumbnails = str.GetBool(),
                ChatBanned = str.GetBool(),
                Role = str.GetString(),
                PPType = str.GetString(),
                PP = str.GetString(),
                OS = str.GetString(),
                Version = str.GetString(),
                TrialExpired = str.GetBool(),
                FoundRadius = str.GetBool(),
                RadiusEnabled = str.GetBool(),
                Flatrate = str.GetBool(),
                BytesDownloaded = str.GetLong(),
                BytesRemaining = str.GetLong(),
            };
        }

        // ***************************************************************************************
        public void SetAccount(string login, string action, string value)
        {
            // A generic account change that sends the login, the action name and the value as
            // strings. The two helpers below are fixed uses of it.
            Call("set_account");
            str.SendString(login);
            str.SendString(action);
            str.SendString(value);
            CheckError();
        }

        // ***************************************************************************************
        public void SetAccountAllowRename(string login, bool allowRename)
        {
            // The flag is sent as the text "true" or "false".
            SetAccount(login, "allow_rename", allowRename ? "true" : "false");
        }

        // ***************************************************************************************
        public void SetAccontRemoveChatBan(string login)
        {
            // This action passes null as its value.
            SetAccount(login, "remove_chat_ban", null);
        }
    }
}
