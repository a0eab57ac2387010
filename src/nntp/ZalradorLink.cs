/*
 * Builds, parses and writes the app's "zalrador:?" links to threads, files, searches, newsgroups
 * or views. Factories create one target kind each; ParseLink strips the prefix, parses the query
 * string and chooses the kind by which key is present; ToString writes that query back. ID lists
 * are packed as a sorted base-32 first value plus gaps, with runs of repeated small gaps
 * run-length coded, and DecodeNumList undoes EncodeNumList step by step.
 */
namespace NntpApp.nntp {
using System;
using System.Collections.Generic;
using System.Text;
using NntpApp.util;

public class ZalradorLink {

	const string PROTOCOL = "zalrador:?";

	TargetEnum target;
	/// <summary>
	/// Set only for file and thread links, so it stays null for search, newsgroup and view links;
	/// thread links always hold one ID.
	/// </summary>
	long[] ids;

	public string SearchText;
	public string SearchCategory;
	public string Newsgroup;
	public bool StartDownload;
	public bool Thumbnails;
	public string Title;
	public string View;
	public Map<string, string> ViewParams;
	public Filegroup Filegroup;
	
	private ZalradorLink(TargetEnum target, long[] ids) {
		this.target = target;
		this.ids = ids;
	}

	private ZalradorLink(TargetEnum target, string searchText, string searchCategory) {
		this.target = target;
		this.SearchText = searchText;
		this.SearchCategory = searchCategory;
	}

	private ZalradorLink(TargetEnum target) {
		this.target = target;
	}

	public bool IsThreadLink {
		get { return target == TargetEnum.Thread; }
	}

	public bool IsFileLink {
		get { return target == TargetEnum.File; }
	}

	public bool IsSearchThread {
		get { return target == TargetEnum.SearchThread; }
	}

	public bool IsSearchFile {
		get { return target == TargetEnum.SearchFile; }
	}

	public bool IsSearchImage {
		get { return target == TargetEnum.SearchImage; }
	}

	public bool IsSearch {
		get { return target == TargetEnum.SearchFile || target == TargetEnum.SearchThread || target == TargetEnum.SearchImage; }
	}

	public bool IsNewsgroup {
		get { return target == TargetEnum.Newsgroup; }
	}

	public bool IsView {
		get { return target == TargetEnum.View; }
	}

	public long[] IDs {
		get { return ids; }
	}

	/// <summary>
	/// Returns -1 for an empty array; reading it when ids is null throws.
	/// </summary>
	public long ID {
		get { return ids.Length > 0 ? ids[0] : -1; }
	}

	public static ZalradorLink NewFileLink(long[] ids, bool startDownload) {
		if (ids.Length == 0)
			return null;
		
		return new ZalradorLink(TargetEnum.File, ids) { StartDownload = startDownload };
	}

	public static ZalradorLink NewThreadLink(long id, bool startDownload) {
		return new ZalradorLink(TargetEnum.Thread, new long[] { id }) { StartDownload = startDownload, Thumbnails = false };
	}

	public static ZalradorLink NewThumbnailThreadLink(long id, string newsgroup, string title) {
		return new ZalradorLink(TargetEnum.Thread, new long[] { id }) { StartDownload = false, Thumbnails = true, Newsgroup = newsgroup, Title = title };
	}

	public static ZalradorLink NewSearchFileLink(string search, string category) {
		return new ZalradorLink(TargetEnum.SearchFile, search, category);
	}

	public static ZalradorLink NewSearchThreadLink(string search, string category) {
		return new ZalradorLink(TargetEnum.SearchThread, search, category);
	}

	public static ZalradorLink NewSearchImageLink(string search) {
		return new ZalradorLink(TargetEnum.SearchImage, search, "");
	}

	public static ZalradorLink NewNewsgroupLink(string newsgroup) {
		return new ZalradorLink(TargetEnum.Newsgroup) { Newsgroup = newsgroup };
	}

	public static ZalradorLink NewViewLink(string view, Map<string, string> viewParams) {
		return new ZalradorLink(TargetEnum.View) {
			View = view,
			ViewParams = viewParams
		};
	}

	/// <summary>
	/// Returns null for empty input, a missing prefix, no known key or an ID list that decodes to
	/// nothing; whitespace is trimmed before the prefix check.
	/// </summary>
	public static ZalradorLink ParseLink(string link) {
		if (StringUtil.IsEmpty(link))
			return null;

		link = link.Trim();

		if (!link.StartsWith(PROTOCOL))
			return null;

		link = link.Substring(PROTOCOL.Length);

		Map<string, string> parms = QueryStringParser.Parse(link, Encoding.UTF8);

		// Only the key's presence counts, so a bare "&dl" enables downloading.
		bool startDownload = parms.ContainsKey("dl");

		// Keys are tested in the fixed order f, t, qt, n, v, so a query holding several is read as
		// the first kind matched.
		if (parms.ContainsKey("f")) { //file link
			long[] ids = DecodeNumList(parms["f"]);
			if (ids.Length == 0)
				return null;
			return NewFileLink(ids, startDownload);

		} else if (parms.ContainsKey("t")) { //thread link
			long[] ids = DecodeNumList(parms["t"]);
			if (ids.Length == 0)
				return null;

			// All three of img, ng and title are needed, otherwise a plain thread link is made;
			// this branch ignores dl, and IDs after the first are dropped.
			if (parms.ContainsKey("img") && parms.ContainsKey("ng") && parms.ContainsKey("title")) {
				return NewThumbnailThreadLink(ids[0], parms["ng"], parms["title"]);
			}

			return NewThreadLink(ids[0], startDownload);

		} else if (parms.ContainsKey("qt")) { //search link
			string type = parms["qt"];
			string searchText = parms["q"];
			string category = parms["c"];

			if (type == "f" && searchText != null && category != null) {
				return NewSearchFileLink(searchText, category);
			} else if (type == "t" && searchText != null && category != null) {
				return NewSearchThreadLink(searchText, category);
			} else if (type == "i" && searchText != null) {
				return NewSearchImageLink(searchText);
			} else {
				return null;
			}
		} else if (parms.ContainsKey("n")) { //newsgroup link
			return NewNewsgroupLink(parms["n"]);

		} else if (parms.ContainsKey("v")) { //view link
			// ViewParams receives the whole parsed map, the "v" entry included.
			return NewViewLink(parms["v"], parms);
		} else { //wrong link
			return null;
		}
	}

	public override string ToString() {
		if (IsThreadLink) {
			// The thread query carries a single ID, so a thread link holding more returns null.
			if (ids.Length > 1)
				return null;

			if (Thumbnails) {

				return PROTOCOL + "t=" + EncodeNumList(ids) + "&img&ng=" + URLEncoding.Encode(Newsgroup) + "&title=" + URLEncoding.Encode(Title);
			} else {
				string link = PROTOCOL + "t=" + EncodeNumList(ids);

				if (StartDownload)
					link += "&dl";

				return link;
			}
		} else if (IsFileLink) {
			if (ids.Length == 0)
				return null;

			string link = PROTOCOL + "f=" + EncodeNumList(ids);

			if (StartDownload)
				link += "&dl";

			return link;

		} else if (IsSearchThread) {
			return PROTOCOL + "q=" + URLEncoding.Encode(SearchText) + "&qt=t&c=" + URLEncoding.Encode(SearchCategory);
		} else if (IsSearchFile) {
			return PROTOCOL + "q=" + URLEncoding.Encode(SearchText) + "&qt=f&c=" + URLEncoding.Encode(SearchCategory);
		} else if (IsSearchImage) {
			return PROTOCOL + "q=" + URLEncoding.Encode(SearchText) + "&qt=i";
		} else if (IsNewsgroup) {
			return PROTOCOL + "n=" + URLEncoding.Encode(Newsgroup);
		} else if (IsView) {
			return PROTOCOL + "v=" + URLEncoding.Encode(View);
		} else {
			return null;
		}
	}

	/// <summary>
	/// Thirty-two base-32 digits where each character's index is its value; EncodeRLE also uses
	/// indexes 2 to 31 as run lengths.
	/// </summary>
	const string EncodeChars = "abcdefghijklmnopqrstuvwxyzABCDEF";

	/// <summary>
	/// After undoing RLE, letters collect a base-32 number ended by '.', each decimal digit is a
	/// one-digit gap, and each value is added to a running total. "de.3c1cF." expands to
	/// "de.311cF." and yields 100, 103, 104, 105, 200. ':' resets the total, an unknown character
	/// stops decoding, and a final letter group without '.' still counts.
	/// </summary>
	static long[] DecodeNumList(string str) {
		List<long> list = new List<long>();

		str = DecodeRLE(str);

		StringBuilder buf = new StringBuilder();

		long currNum = 0;

		foreach (char ch in str) {
			if (EncodeChars.IndexOf(ch) != -1) {
				buf.Append(ch);
			} else if (ch == '.') {
				if (buf.Length > 0) {
					currNum += DecodeNum(buf.ToString());
					list.Add(currNum);
					buf.Length = 0;
				}
			} else if (ch == ':') {
				currNum = 0;
				buf.Length = 0;
			} else if (ch >= '0' && ch <= '9') {
				currNum += ch - '0';
				list.Add(currNum);
				buf.Length = 0;
			} else {
				break;
			}
		}

		if (buf.Length > 0) {
			currNum += DecodeNum(buf.ToString());
			list.Add(currNum);
		}

		return list.ToArray();
	}

	/// <summary>
	/// Sorts a copy of the IDs, writes the first value, then each gap to the next distinct value.
	/// For 100, 103, 104, 104, 105, 200 the gaps are 3, 1, 1, 95, giving "de.311cF." before RLE.
	/// </summary>
	static string EncodeNumList(long[] ids) {
		if (ids == null || ids.Length == 0)
			return null;

		List<long> list = new List<long>(ids);

		list.Sort();

		StringBuilder buf = new StringBuilder();

		var prev = list[0];
		buf.Append(EncodeNum(prev));
		buf.Append(".");

		for (int i = 1; i < list.Count; ++i) {
			var curr = list[i];

			long d = curr - prev;

			// A zero gap marks a duplicate and is skipped; gaps 1 to 9 become one decimal digit
			// with no '.', larger ones base-32 text closed by '.'.
			if (d != 0) {
				if (d < 10) {
					buf.Append(d);
				} else {
					buf.Append(EncodeNum(curr - prev));
					buf.Append(".");
				}

				prev = curr;
			}
		}

		return EncodeRLE(buf.ToString());
	}

	/// <summary>
	/// Collects base-32 digits lowest first and then reverses them: 100 = 3*32+4 gives "de"; zero
	/// gives "a".
	/// </summary>
	static string EncodeNum(long num) {
		if (num <= 0)
			return EncodeChars[0].ToString();

		StringBuilder buf = new StringBuilder();

		while (num > 0) {
			buf.Append(EncodeChars[(int)(num % 32)]);
			num /= 32;
		}

		return Reverse(buf.ToString());
	}

	/// <summary>
	/// Adds each symbol's index after multiplying by 32, skipping other characters; "cF" is 2*32+31
	/// = 95.
	/// </summary>
	static long DecodeNum(string str) {
		long num = 0;

		foreach (char ch in str) {
			int i = EncodeChars.IndexOf(ch);
			if (i != -1) {
				num *= 32;
				num += i;
			}
		}

		return num;
	}

	static string Reverse(string str) {
		StringBuilder buf = new StringBuilder();

		for (int i = str.Length - 1; i >= 0; --i)
			buf.Append(str[i]);

		return buf.ToString();
	}

	/// <summary>
	/// A run of two or more equal digits 1-9 becomes its length as a symbol plus the digit, so
	/// "311" turns into "3c1". EncodeNumList ends every base-32 number with '.', so a letter sits
	/// directly before a digit only in such a run.
	/// </summary>
	static string EncodeRLE(string str) {
		StringBuilder buf = new StringBuilder();

		for (int i = 0; i < str.Length; ++i) {
			char ch = str[i];
			if (ch >= '1' && ch <= '9') {
				int charCount = GetCharCount(str, i);
				if (charCount == 1) {
					buf.Append(ch);
				} else {
					buf.Append(EncodeChars[charCount]);
					buf.Append(ch);
					i += charCount - 1;
				}
			} else {
				buf.Append(ch);
			}
		}

		return buf.ToString();
	}

	/// <summary>
	/// Run length starting at idx, capped at 31, the highest index EncodeChars can show.
	/// </summary>
	static int GetCharCount(string str, int idx) {
		var ch = str[idx];
		int i = 1;

		for (int j = idx + 1; j < str.Length; ++j) {
			if (str[j] != ch)
				break;
			++i;

			if (i >= 31) //NOTE: max count = 31
				break;
		}

		return i;
	}

	/// <summary>
	/// A digit directly after an EncodeChars symbol is a run: the symbol is removed and the digit
	/// repeated that many times; prev is cleared so the following digit is read literally.
	/// </summary>
	static string DecodeRLE(string str) {
		StringBuilder buf = new StringBuilder();
		int prev = -1;

		for (int i = 0; i < str.Length; ++i) {
			char ch = str[i];
			if (ch >= '1' && ch <= '9' && prev != -1) {
				buf.Length -= 1;
				for (int j = 0; j < prev; ++j)
					buf.Append(ch);

				prev = -1;
			} else {
				buf.Append(ch);
				prev = EncodeChars.IndexOf(ch);
			}
		}

		return buf.ToString();
	}

	enum TargetEnum {
		Thread,
		File,
		SearchFile,
		SearchThread,
		SearchImage,
		Newsgroup,
		View
	}
}
}
