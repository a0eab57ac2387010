// Stand-in for the data behind the remote servers: the plain-text files under stubs/data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ZalraDorStub
{
    public class Group
    {
        public long ID;
        public string Name, Type;
        public bool Thumbnails;
        public int[] Categories;
    }

    public class Filegroup
    {
        public long ID;
        public string Newsgroup, Title;
        public int Type, Flags;
    }

    public class Part
    {
        public int Num, Begin, Size;
        public string MessageID;
    }

    public class DataFile
    {
        public long ID, ThreadID;
        public DateTime Date;
        public string Author, Name, Subject;
        public byte[] Content;
        public List<Part> Parts = new List<Part>();
    }

    public class Comment
    {
        public long ID, ThreadID;
        public DateTime Date;
        public string Author, Language, Text;
        public int Rating, RatingImage, RatingAudio;
    }

    public class Thumb
    {
        public long FileID;
        public int OrigWidth, OrigHeight, Width, Height;
        public bool Movie;
        public byte[] Jpeg;
    }

    public class ChatLine
    {
        public string User, Text;
    }

    public class Server
    {
        public long ID;
        public string Name, Host;
        public int Port, Weight;
    }

    /// <summary>
    /// The plain-text data under stubs/data: tab-separated lines, '#' starts a comment line.
    /// </summary>
    public class StubData
    {
        public List<Group> Groups = new List<Group>();
        public List<Filegroup> Threads = new List<Filegroup>();
        public List<DataFile> Files = new List<DataFile>();
        public List<Comment> Comments = new List<Comment>();
        public List<Thumb> Thumbs = new List<Thumb>();
        public List<Server> Servers = new List<Server>();
        public List<ChatLine> Chat = new List<ChatLine>();
        public Dictionary<long, byte[]> Nfos = new Dictionary<long, byte[]>();
        public Dictionary<string, string> Update = new Dictionary<string, string>();

        public StubData(string dir)
        {
            foreach (string[] f in Read(dir, "groups.txt"))
                Groups.Add(new Group { ID = long.Parse(f[0]), Name = f[1], Thumbnails = f[2] == "1", Categories = f[3].Split(',').Select(int.Parse).ToArray(), Type = f[4] });

            foreach (string[] f in Read(dir, "threads.txt"))
                Threads.Add(new Filegroup { ID = long.Parse(f[0]), Newsgroup = f[1], Type = int.Parse(f[2]), Flags = int.Parse(f[3]), Title = f[4] });

            foreach (string[] f in Read(dir, "files.txt"))
            {
                DataFile file = new DataFile { ID = long.Parse(f[0]), ThreadID = long.Parse(f[1]), Date = ParseDate(f[2]), Author = f[3], Name = f[5], Subject = f[6] };
                file.Content = System.IO.File.ReadAllBytes(Path.Combine(dir, "files", file.Name));
                int partSize = int.Parse(f[4]);
                int total = (file.Content.Length + partSize - 1) / partSize;

                for (int i = 0; i < total; i++)
                {
                    file.Parts.Add(new Part
                    {
                        Num = i + 1,
                        Begin = i * partSize,
                        Size = Math.Min(partSize, file.Content.Length - i * partSize),
                        MessageID = "part" + (i + 1) + "of" + total + "." + file.ID + "@stub.newsservice.example"
                    });
                }
                Files.Add(file);
            }

            foreach (string[] f in Read(dir, "comments.txt"))
                Comments.Add(new Comment { ID = long.Parse(f[0]), ThreadID = long.Parse(f[1]), Date = ParseDate(f[2]), Author = f[3], Rating = int.Parse(f[4]), RatingImage = int.Parse(f[5]), RatingAudio = int.Parse(f[6]), Language = f[7], Text = f[8] });

            foreach (string[] f in Read(dir, "thumbnails.txt"))
                Thumbs.Add(new Thumb { FileID = long.Parse(f[0]), OrigWidth = int.Parse(f[1]), OrigHeight = int.Parse(f[2]), Width = int.Parse(f[3]), Height = int.Parse(f[4]), Movie = f[5] == "1", Jpeg = System.IO.File.ReadAllBytes(Path.Combine(dir, "thumbs", f[6])) });

            foreach (string[] f in Read(dir, "servers.txt"))
                Servers.Add(new Server { ID = long.Parse(f[0]), Name = f[1], Host = f[2], Port = int.Parse(f[3]), Weight = int.Parse(f[4]) });

            foreach (string[] f in Read(dir, "chat.txt"))
                Chat.Add(new ChatLine { User = f[0], Text = f[1] });

            foreach (string path in Directory.GetFiles(Path.Combine(dir, "nfo"), "*.nfo"))
                Nfos[long.Parse(Path.GetFileNameWithoutExtension(path))] = System.IO.File.ReadAllBytes(path);

            foreach (string line in System.IO.File.ReadAllLines(Path.Combine(dir, "update.txt")))
            {
                int pos = line.IndexOf('=');
                if (!line.StartsWith("#") && pos > 0)
                    Update[line.Substring(0, pos)] = line.Substring(pos + 1);
            }
        }

        public static DateTime ParseDate(string s)
        {
            return DateTime.SpecifyKind(DateTime.ParseExact(s, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), DateTimeKind.Utc);
        }

        private static IEnumerable<string[]> Read(string dir, string name)
        {
            foreach (string line in System.IO.File.ReadAllLines(Path.Combine(dir, name)))
            {
                if (line.Length > 0 && !line.StartsWith("#"))
                    yield return line.Split('\t');
            }
        }

        public Group GetGroup(string name)
        {
            return Groups.FirstOrDefault(g => g.Name == name);
        }

        public Filegroup GetThread(long id)
        {
            return Threads.FirstOrDefault(t => t.ID == id);
        }

        public DataFile GetFile(long id)
        {
            return Files.FirstOrDefault(f => f.ID == id);
        }

        public List<DataFile> FilesOf(Filegroup thread)
        {
            return Files.Where(f => f.ThreadID == thread.ID).ToList();
        }

        public List<DataFile> FilesOf(Group group)
        {
            return Files.Where(f => GetThread(f.ThreadID).Newsgroup == group.Name).ToList();
        }

        public string GroupOf(DataFile file)
        {
            return GetThread(file.ThreadID).Newsgroup;
        }

        /// <summary>
        /// True when every word of the search text is found in one of the texts (case ignored);
        /// an empty search matches everything.
        /// </summary>
        public static bool Matches(string search, params string[] texts)
        {
            string all = string.Join(" ", texts).ToLowerInvariant();
            foreach (string word in (search ?? "").ToLowerInvariant().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!all.Contains(word))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// An empty category, "all" or "*" takes every group; a number takes the groups of that
        /// preset category; anything else is a newsgroup name.
        /// </summary>
        public bool InCategory(string category, string newsgroup)
        {
            if (string.IsNullOrEmpty(category) || category == "all" || category == "*")
                return true;

            int id;
            if (int.TryParse(category, out id))
            {
                Group g = GetGroup(newsgroup);
                return g != null && g.Categories.Contains(id);
            }
            return category == newsgroup;
        }
    }
}
