/*
 * Represents an article identified by a server file ID, whose per-part message IDs are fetched
 * lazily over RPC. A single article loads its parts in FetchParts on its first GetPart call, while
 * PrefetchZalraDorArticles loads many at once in batches. Both paths end in InitMessageIDs, which
 * builds the part articles and sets the loaded flag that stops further fetches. Serialize and
 * Deserialize store the header fields and, once loaded, the part list, so a reloaded article needs
 * no new request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.util;

namespace NntpApp.nntp.zalrador
{
	public class ZalraDorArticle : Article
	{
		public long FileID;
		public long ThreadID;
        public int TotalParts;
        public bool Complete;

        // runtime props

        private Map<int, ZalraDorArticlePart> Parts = new Map<int, ZalraDorArticlePart>();
        /// <summary>
        /// Set once a fetch has been tried or parts were initialised; guards FetchParts and
        /// NeedsMessageIDs.
        /// </summary>
        private bool LoadedParts;

        public ZalraDorArticle()
        {
            // Articles count as complete unless SetIsComplete or stored data says otherwise.
            Complete = true;
        }

        public override bool IsComplete()
        {
            return Complete;
        }


        // overrides

        public override string ID
        {
            // Built from the file ID rather than the message ID, e.g. FileID 42 gives "u42".
            get { return "u" + FileID; }
        }

        public void SetIsComplete(bool isComplete)
        {
            Complete = isComplete;
        }

        public override bool IsMultipart()
        {
            return TotalParts > 1;
        }


        public override int CountParts()
		{
            return TotalParts;
        }

		public override Article GetPart(int number)
		{
            // optimize single part case
            if (TotalParts == 1 && number == 1)
            {
                // A single-part article is its own part 1, so no fetch is needed.
                return this;
            }

            // fetch parts list if not done yet
            FetchParts();

            return Parts[number];
		}



        // individual parts

        private void FetchParts()
        {
            // The fetch runs inside the lock, so a caller arriving during it waits for its parts
            // and never starts a second fetch. After three failed attempts the flag stays set, so
            // later calls do not try again.
            lock (this)
            {
                if (LoadedParts)
                {
                    return;
                }
                LoadedParts = true;

                // optimize single part case
                if (TotalParts == 1)
                {
                    return;
                }

                for (int retry = 0; retry < 3; retry++)
                {
                    // Each attempt opens a new client, and the search server type depends on
                    // whether an account is configured. Success breaks out; a failure is reported
                    // and the next attempt begins.
                    using (RpcClient rpcClient = new RpcClient(AppConfig.Instance.IsAccountConfigured() ? RpcClient.ServerType.Search : RpcClient.ServerType.SearchAnonymous))
                    {
                        try
                        {
                            List<ZalraDorPart> parts = rpcClient.GetParts(FileID);
                            InitMessageIDs(parts);
                            break;
                        }
                        catch (Exception err)
                        {
                            AppEvents.Error(err);
                        }
                    }
                }
            }
        }
        public bool NeedsMessageIDs()
        {
            // True only for multipart articles whose parts have not been loaded or tried yet;
            // single-part articles never need a fetch.
            return !LoadedParts && TotalParts > 1;
        }
        public void InitMessageIDs(List<ZalraDorPart> parts)
        {
            // Entries are keyed by PartNum, so a repeated part number overwrites the earlier
            // entry. Each part takes its message ID and size from the server, and its author,
            // date, subject, group and upload flag from the parent.
            LoadedParts = true;
            foreach (ZalraDorPart uNeXTPart in parts)
            {
                ZalraDorArticlePart part = new ZalraDorArticlePart();
                part.MessageID = uNeXTPart.MessageID;
                part.Size = uNeXTPart.Size;
                part.Author = Author;
                part.Date = Date;
                part.Subject = Subject;
                part.Newsgroup = Newsgroup;
                part.IsUploadFile = IsUploadFile;

                Parts[uNeXTPart.PartNum] = part;
            }
		}

        public static void PrefetchZalraDorArticles(List<Article> articles)
        {
            // Exceptions outside the retry loop, such as during collection, are swallowed.
            try
            {
                List<ZalraDorArticle> fetchParts = new List<ZalraDorArticle>();

                // collect fetch parts
                foreach (Article article in articles)
                {
                    if (article is ZalraDorArticle)
                    {
                        ZalraDorArticle uNeXTArticle = (ZalraDorArticle)article;
                        if (uNeXTArticle.NeedsMessageIDs())
                        {
                            fetchParts.Add(uNeXTArticle);
                        }
                    }
                }

                // anything to fetch?
                if (fetchParts.Count == 0)
                {
                    return;
                }
                // Makes up to three attempts, each with a new client. Finished chunks are removed
                // from the list before any later failure, so a retry resumes with the rest. After
                // three failed attempts the remaining articles stay unloaded and are left to
                // FetchParts.
                for (int retry = 0; retry < 3 && fetchParts.Count > 0; retry++)
                {
                    try
                    {
                        using (RpcClient rpcClient = new RpcClient(AppConfig.Instance.IsAccountConfigured() ? RpcClient.ServerType.Search : RpcClient.ServerType.SearchAnonymous))
                        {
                            // prefetch in chunks :)
                            while (fetchParts.Count > 0)
                            {
                                // Requests at most 50 file IDs per call, e.g. 120 articles go out
                                // as 50, 50 and 20.
                                int chunkSize = Math.Min(fetchParts.Count, 50);
                                long[] chunkIds = new long[chunkSize];
                                for (int i = 0; i < chunkSize; i++)
                                {
                                    chunkIds[i] = fetchParts[i].FileID;
                                }
                                Map<long, List<ZalraDorPart>> batchParts = rpcClient.GetPartsBatch(chunkIds);

                                // init parts
                                for (int i = 0; i < chunkSize; i++)
                                {
                                    ZalraDorArticle article = fetchParts[i];
                                    List<ZalraDorPart> parts = batchParts[article.FileID];
                                    // A null entry leaves its article unloaded, so GetPart fetches
                                    // it alone later.
                                    if (parts != null)
                                    {
                                        article.InitMessageIDs(parts);
                                    }
                                }

                                // remove chunk from fetch list
                                fetchParts.RemoveRange(0, chunkSize);
                            }

                            break;
                        }
                    }
                    catch (Exception err)
                    {
                        AppEvents.Error(err);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // serialize local version

        public override void Serialize(BinaryWriter w)
        {
            // Field order here must match Deserialize exactly, since the stream carries no field
            // markers.
            w.Write(MessageID);
            w.Write(Subject);
            w.Write(Author);
            SerializeUtil.WriteDate(w, Date);
            w.Write(Size);

            w.Write(FileID);
            w.Write(ThreadID);

            w.Write(Newsgroup);
            w.Write(TotalParts);
            w.Write(Complete);
            w.Write(IsUploadFile);

            // only store loaded parts lists; a list whose fetch failed is fetched again once read
            bool loaded = LoadedParts && Parts.Count > 0;
            // Written as a flag, then for each part true, its number, its serialize version and
            // its data, ending with false. Single-part articles have an empty Parts map, so they
            // are stored as not loaded.
            w.Write(loaded);
            if (loaded)
            {
                foreach (int num in Parts.Keys)
                {
                    w.Write(true);
                    w.Write(num);
                    Article part = Parts[num];
                    w.Write(part.SerializeVersion());
                    part.Serialize(w);
                }
                w.Write(false);
            }
        }

        public override void Deserialize(BinaryReader r, int version)
        {
            MessageID = r.ReadString();
            Subject = r.ReadString();
            Author = r.ReadString();
            Date = SerializeUtil.ReadDate(r);
            Size = r.ReadInt32();

            FileID = r.ReadInt64();
            ThreadID = r.ReadInt64();

            Newsgroup = r.ReadString();
            TotalParts = r.ReadInt32();

            // Data older than version 4 ends after TotalParts; Complete then stays true and parts
            // are fetched again. IsUploadFile is stored only from version 102 and is false before
            // that.
            if (version >= 4)
            {
                Complete = r.ReadBoolean();
                IsUploadFile = version >= 102 ? r.ReadBoolean() : false;

                LoadedParts = r.ReadBoolean();
                if (LoadedParts)
                {
                    while (r.ReadBoolean())
                    {
                        int num = r.ReadInt32();
                        ZalraDorArticlePart part = new ZalraDorArticlePart();
                        // The group is set before the part reads itself and the upload flag after,
                        // so both follow the parent.
                        part.Newsgroup = Newsgroup;
                        int partVersion = r.ReadInt32();
                        part.Deserialize(r, partVersion);
                        part.IsUploadFile = IsUploadFile;
                        Parts[num] = part;
                    }
                }
            }
        }


        /// <summary>
        /// Carries one part's message ID, size and headers; it adds nothing to Article.
        /// </summary>
        class ZalraDorArticlePart : Article
        {
        }
	}
}
