using System;
using System.IO;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// A Usenet article header. The base class is a single post, its own only part; a multipart
	/// file overrides the part members.
	/// </summary>
	public class Article : SerializeObject {
		public string MessageID;
		public string Subject;
		public string Author;
		public DateTime Date;
		public int Size;
		public string Newsgroup;
		public bool IsUploadFile;

		public virtual string ID {
			get { return MessageID; }
		}

		public virtual bool IsComplete() {
			return true;
		}

		public virtual bool IsMultipart() {
			return false;
		}

		public virtual int CountParts() {
			return 1;
		}

		public virtual Article GetPart(int number) {
			return number == 1 ? this : null;
		}

		/// <summary>
		/// Newsgroup and IsUploadFile are not written: a part takes them from its file.
		/// </summary>
		public virtual void Serialize(BinaryWriter w) {
			w.Write(MessageID);
			w.Write(Subject);
			w.Write(Author);
			SerializeUtil.WriteDate(w, Date);
			w.Write(Size);
		}

		public virtual void Deserialize(BinaryReader r, int version) {
			MessageID = r.ReadString();
			Subject = r.ReadString();
			Author = r.ReadString();
			Date = SerializeUtil.ReadDate(r);
			Size = r.ReadInt32();
		}

		/// <summary>
		/// ZalraDorArticle writes IsUploadFile and reads it back from version 102 on.
		/// </summary>
		public virtual int SerializeVersion() {
			return 102;
		}

		public virtual void SerializeClear() {
			MessageID = null;
			Subject = null;
			Author = null;
			Date = DateTime.MinValue;
			Size = 0;
			Newsgroup = null;
			IsUploadFile = false;
		}
	}
}
