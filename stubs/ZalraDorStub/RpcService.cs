// Stand-in for the ZalraDor RPC service (port 443).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using NntpApp.nntp.zalrador;

namespace ZalraDorStub
{
    /// <summary>
    /// Stands in for the ZalraDor RPC service (port 443): the anonymous search, edit, thumbnail
    /// and update methods over the stub data. It holds no accounts: a connection that signs
    /// in gets "2-" (login failed) for every call.
    /// </summary>
    public class RpcService
    {
        private StubData data;
        private RpcStream str;

        public RpcService(StubData data, NetworkStream stream)
        {
            this.data = data;
            this.str = new RpcStream(stream);
        }

        public void Serve()
        {
            string login = str.GetString();
            str.GetString();
            bool anonymous = string.IsNullOrEmpty(login);

            while (true)
            {
                str.EndOfMethodCall();
                string method = str.GetStringA();
                str.GetInt();
                str.GetString();
                str.GetString();
                str.EnableGZipCompression = str.GetBool();

                if (!anonymous)
                    Error("2-login failed: the sign-in service is not available");
                else if (!Call(method))
                    Error("1-unknown method " + method);

                str.Flush();
            }
        }

        private void Error(string msg)
        {
            str.SendBool(false);
            str.SendString(msg);
        }

        private bool Call(string method)
        {
            switch (method)
            {
                case "search": Search(); break;
                case "search_threads": SearchThreads(); break;
                case "thread_files": ThreadFiles(); break;
                case "get_files": GetFiles(); break;
                case "msgid": MsgID(); break;
                case "msgid_batch": MsgIDBatch(); break;
                case "get_nfo": GetNfo(); break;
                case "get_comments": GetComments(); break;
                case "preset_groups": PresetGroups(); break;
                case "group_threads": GroupThreads(); break;
                case "search_newsgroup": SearchNewsgroup(); break;
                case "search_images": SearchImages(); break;
                case "thumbnails_for_thread": ThumbnailsForThread(); break;
                case "server_list": ServerList(); break;
                case "update_check": UpdateCheck(); break;
                case "chat_receive": ChatReceive(); break;
                default: return false;
            }
            return true;
        }

        // ┌──────────┬──────┐
        #region ──┤ Methods ├──
        // └──────────┴──────┘

        private void Search()
        {
            string text = str.GetString();
            string category = str.GetStringA();
            str.GetBool();
            str.GetString();

            str.SendBool(true);
            foreach (DataFile file in data.Files)
            {
                if (StubData.Matches(text, file.Subject) && data.InCategory(category, data.GroupOf(file)))
                {
                    str.SendBool(true);
                    SendArticle(file);
                }
            }
            str.SendBool(false);
        }

        private void SearchThreads()
        {
            string text = str.GetString();
            string category = str.GetStringA();
            str.GetBool();
            str.GetString();

            str.SendBool(true);
            str.SendBool(false);
            foreach (Filegroup thread in data.Threads.OrderByDescending(LastDate))
            {
                if (StubData.Matches(text, thread.Title) && data.InCategory(category, thread.Newsgroup))
                {
                    str.SendBool(true);
                    SendThread(thread);
                }
            }
            str.SendBool(false);
        }

        private void ThreadFiles()
        {
            Filegroup thread = data.GetThread(str.GetLong());

            str.SendBool(true);
            str.SendBool(thread != null);
            if (thread != null)
            {
                SendThread(thread);
                foreach (DataFile file in data.FilesOf(thread))
                {
                    str.SendBool(true);
                    SendArticle(file);
                }
            }
            str.SendBool(false);
        }

        private void GetFiles()
        {
            List<long> ids = new List<long>();
            while (str.GetBool())
                ids.Add(str.GetLong());

            str.SendBool(true);
            foreach (long id in ids)
            {
                DataFile file = data.GetFile(id);
                if (file != null)
                {
                    str.SendBool(true);
                    SendArticle(file);
                }
            }
            str.SendBool(false);
        }

        private void MsgID()
        {
            DataFile file = data.GetFile(str.GetLong());
            if (file == null)
            {
                Error("3-file not found");
                return;
            }

            str.SendBool(true);
            SendParts(file);
        }

        private void MsgIDBatch()
        {
            int n = str.GetInt();
            List<long> ids = new List<long>();
            for (int i = 0; i < n; i++)
                ids.Add(str.GetLong());

            str.SendBool(true);
            foreach (long id in ids)
            {
                DataFile file = data.GetFile(id);
                if (file != null)
                {
                    str.SendBool(true);
                    str.SendLong(file.ID);
                    SendParts(file);
                }
            }
            str.SendBool(false);
        }

        private void GetNfo()
        {
            byte[] nfo;
            data.Nfos.TryGetValue(str.GetLong(), out nfo);

            str.SendBool(true);
            str.SendBool(nfo != null);
            if (nfo != null)
                str.SendByteArray(nfo, 0, nfo.Length);
        }

        private void GetComments()
        {
            long threadID = str.GetLong();

            str.SendBool(true);
            foreach (Comment c in data.Comments.Where(c => c.ThreadID == threadID))
            {
                str.SendBool(true);
                str.SendLong(c.ID);
                str.SendLong(c.ThreadID);
                str.SendString(c.Author);
                str.SendString(c.Text);
                str.SendString(c.Language);
                str.SendInt(c.Rating);
                str.SendDate(c.Date);
                str.SendInt(0);
                str.SendInt(c.RatingImage);
                str.SendInt(c.RatingAudio);
                str.SendBool(false);
                str.SendBool(false);
            }
            str.SendBool(false);
        }

        private void PresetGroups()
        {
            List<int> categories = new List<int>();
            while (str.GetBool())
                categories.Add(str.GetInt());
            int max = str.GetInt();

            str.SendBool(true);
            foreach (int category in categories)
            {
                str.SendBool(true);
                str.SendInt(category);
                SendGroups(data.Groups.Where(g => g.Categories.Contains(category)).Take(max));
            }
            str.SendBool(false);
        }

        private void GroupThreads()
        {
            Group group = data.GetGroup(str.GetStringA());
            str.GetStringA();
            long index = str.GetLong();
            int count = str.GetInt();
            bool sortDate = str.GetBool();

            if (group == null)
            {
                Error("7-group not found");
                return;
            }

            List<Filegroup> threads = data.Threads.Where(t => t.Newsgroup == group.Name).ToList();
            IEnumerable<Filegroup> sorted = sortDate ? threads.OrderByDescending(LastDate) : threads.OrderBy(t => t.ID);

            str.SendBool(true);
            str.SendInt(threads.Count);
            str.SendLong(threads.Count > 0 ? threads.Max(t => t.ID) : 0L);
            foreach (Filegroup thread in sorted.Skip((int)index).Take(count))
            {
                str.SendBool(true);
                SendThread(thread);
            }
            str.SendBool(false);
        }

        private void SearchNewsgroup()
        {
            string text = str.GetString();

            str.SendBool(true);
            SendGroups(data.Groups.Where(g => StubData.Matches(text, g.Name)));
        }

        private void SearchImages()
        {
            string text = str.GetString();
            int offStart = str.GetInt();
            int offEnd = str.GetInt();
            str.GetBool();
            str.GetBool();
            str.GetString();

            List<Thumb> found = data.Thumbs.Where(th => StubData.Matches(text, data.GetFile(th.FileID).Name, data.GetThread(data.GetFile(th.FileID).ThreadID).Title)).ToList();

            str.SendBool(true);
            str.SendInt(found.Count);
            SendThumbs(found.Skip(offStart).Take(offEnd - offStart).ToList());
        }

        private void ThumbnailsForThread()
        {
            long threadID = str.GetLong();
            int index = str.GetInt();
            int count = str.GetInt();
            str.GetBool();
            str.GetBool();

            List<Thumb> thumbs = data.Thumbs.Where(th => data.GetFile(th.FileID).ThreadID == threadID).ToList();

            str.SendBool(true);
            str.SendInt(thumbs.Count);
            SendThumbs(thumbs.Skip(index).Take(count).ToList());
        }

        private void ServerList()
        {
            str.SendBool(true);
            foreach (Server server in data.Servers)
            {
                str.SendBool(true);
                str.SendLong(server.ID);
                str.SendString(server.Name);
                str.SendBool(false);
                str.SendBool(false);
                str.SendBool(false);
                str.SendString("");
                str.SendString("");
                str.SendInt(server.Weight);
                str.SendBool(true);
                str.SendBool(false);
                str.SendBool(false);
                str.SendBool(false);
                str.SendBool(false);
            }
            str.SendBool(false);

            foreach (Server server in data.Servers)
            {
                str.SendBool(true);
                str.SendString(server.Host);
                str.SendLong(server.ID);
                str.SendInt(0);
                str.SendInt(server.Port);
            }
            str.SendBool(false);
            str.SendInt(100);
        }

        private void UpdateCheck()
        {
            string version = str.GetString();
            bool fetchBeta = str.GetBool();
            str.GetBool();
            str.GetString();
            int variant = str.GetInt();

            Dictionary<string, string> update = data.Update;
            int releaseType = int.Parse(update["releaseType"]);
            Version current;
            bool newer = !Version.TryParse(version, out current) || current < Version.Parse(update["version"]);

            str.SendBool(true);
            str.SendBool(newer && (releaseType == 0 || fetchBeta));
            if (!newer || (releaseType != 0 && !fetchBeta))
                return;

            str.SendString(update["version"]);
            str.SendInt(releaseType);
            foreach (KeyValuePair<string, string> kv in update.Where(kv => kv.Key.StartsWith("changes.")))
            {
                str.SendBool(true);
                str.SendString(kv.Key.Substring("changes.".Length));
                str.SendString(kv.Value);
            }
            str.SendBool(false);
            str.SendString(update["url"]);
            str.SendInt(int.Parse(update["setupSize"]));
            str.SendString(update["onlyIfOlder"]);
            str.SendDate(StubData.ParseDate(update["created"]));
            str.SendDate(StubData.ParseDate(update["modified"]));
            str.SendInt(variant);
        }

        /// <summary>
        /// The room's earlier messages, then the end of the stream (a real room goes on sending).
        /// </summary>
        private void ChatReceive()
        {
            string nickname = str.GetString();
            long room = str.GetLong();
            str.GetBool();
            str.GetBool();
            str.GetInt();

            str.SendBool(true);
            str.SendString(string.IsNullOrEmpty(nickname) ? "guest" : nickname);
            foreach (ChatLine line in data.Chat)
            {
                str.SendBool(true);
                str.SendInt(0);
                str.SendString(line.Text);
                str.SendString(line.User);
                str.SendBool(false);
                str.SendLong(room);
                str.SendInt(0);
                str.SendInt(0);
                str.SendInt(0);
                str.SendBool(false);
                str.SendBool(false);
            }
            str.SendBool(false);
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
        // ┌──────────┬──────┐
        #region ──┤ Records ├──
        // └──────────┴──────┘

        private DateTime LastDate(Filegroup thread)
        {
            List<DataFile> files = data.FilesOf(thread);
            return files.Count > 0 ? files.Max(f => f.Date) : DateTime.MinValue;
        }

        private void SendThread(Filegroup thread)
        {
            List<DataFile> files = data.FilesOf(thread);
            List<Comment> comments = data.Comments.Where(c => c.ThreadID == thread.ID).ToList();

            str.SendLong(thread.ID);
            str.SendString(thread.Title);
            str.SendLong(files.Sum(f => (long)f.Content.Length));
            str.SendInt(files.Count);
            str.SendDate(LastDate(thread));
            str.SendStringA(thread.Newsgroup);
            str.SendBool(false);
            str.SendBool(data.Nfos.ContainsKey(thread.ID));
            str.SendInt(thread.Type);
            str.SendInt(comments.Count);
            str.SendInt(comments.Count > 0 ? (int)Math.Round(comments.Average(c => c.Rating)) : 0);
            str.SendInt(thread.Flags);
        }

        private void SendArticle(DataFile file)
        {
            str.SendLong(file.ID);
            str.SendString(file.Subject);
            str.SendString(file.Author);
            str.SendLong(file.Content.Length);
            str.SendDate(file.Date);
            str.SendInt(file.Parts.Count);
            str.SendStringA(file.Parts[0].MessageID);
            str.SendStringA(data.GroupOf(file));
            str.SendLong(file.ThreadID);
            str.SendBool(true);
            str.SendBool(false);
        }

        private void SendParts(DataFile file)
        {
            str.SendInt(file.Content.Length);
            foreach (Part part in file.Parts)
            {
                str.SendBool(true);
                str.SendInt(part.Num);
                str.SendInt(part.Size);
                str.SendStringA(part.MessageID);
            }
            str.SendBool(false);
        }

        private void SendGroups(IEnumerable<Group> groups)
        {
            foreach (Group group in groups)
            {
                List<DataFile> files = data.FilesOf(group);

                str.SendBool(true);
                str.SendStringA(group.Name);
                str.SendLong(group.ID);
                str.SendInt(files.Count);
                str.SendInt(data.Threads.Count(t => t.Newsgroup == group.Name));
                str.SendInt(files.Sum(f => f.Parts.Count));
                str.SendBool(group.Thumbnails);
                str.SendBool(true);
                str.SendDate(files.Count > 0 ? files.Max(f => f.Date) : StubData.ParseDate("2024-01-01 00:00:00"));
                str.SendStringA(group.Type);
                str.SendWord(group.Categories.Length);
                foreach (int category in group.Categories)
                    str.SendWord(category);
            }
            str.SendBool(false);
        }

        private void SendThumbs(List<Thumb> thumbs)
        {
            foreach (Thumb th in thumbs)
            {
                DataFile file = data.GetFile(th.FileID);

                str.SendBool(true);
                str.SendLong(file.ID);
                str.SendStringA(data.GroupOf(file));
                str.SendLong(file.ThreadID);
                str.SendString(file.Name);
                str.SendString(file.Author);
                str.SendInt(th.OrigWidth);
                str.SendInt(th.OrigHeight);
                str.SendInt(th.Width);
                str.SendInt(th.Height);
                str.SendDate(file.Date);
                str.SendBool(th.Movie);
                str.SendInt(file.Parts.Count);
                str.SendStringA(file.Parts[0].MessageID);
                str.SendString(data.GetThread(file.ThreadID).Title);
                str.SendInt(file.Content.Length);
            }
            str.SendBool(false);

            foreach (Thumb th in thumbs)
            {
                str.SendBool(true);
                str.SendLong(th.FileID);
                str.SendByteArray(th.Jpeg, 0, th.Jpeg.Length);
            }
            str.SendBool(false);
        }

        #endregion ──────────────────────────────────────────────────────────────────────────────
    }
}
