using System.Drawing;

using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.bookmark {
	public class BookmarkUtil {
		/// <summary>
		/// Only static members; not meant to be instantiated.
		/// </summary>
		private BookmarkUtil() {
		}

		/// <summary>
		/// Returns null for target types not handled below.
		/// </summary>
		public static Image GetIcon(Bookmark bookmark) {
			switch (bookmark.TargetType) {
				case BookmarkType.Filegroup:
					if (bookmark.Filegroup != null) {
						return NntpUtil.GetThreadIcon(bookmark.Filegroup, false);
                    } else {
						// A file group bookmark with no loaded group falls back to the generic NZB
						// picture.
						return Images.NZB;
                    }
				case BookmarkType.FilegroupThumbnails:
					return Images.Image;
				case BookmarkType.SearchFile:
				case BookmarkType.SearchThread:
				case BookmarkType.SearchImage:
					return Images.Search;
				case BookmarkType.Newsgroup:
					// try to return the icon for this newsgroup
					if (bookmark.Newsgroup != null) {
						return NntpUtil.GetNewsgroupIcon(bookmark.Newsgroup);
					} else {
						// see if the link contains the newsgroup name
						ZalradorLink link = ZalradorLink.ParseLink(bookmark.Link);
						if (link != null && link.Newsgroup != null) {
							Newsgroup group = NewsgroupList.Subscribed.Find(link.Newsgroup);
							// there probably isn't one made for it, so make one
							if (group == null) {
								// A group not among the subscribed ones is built here only so the
								// icon lookup has an object; it is not added to the subscribed
								// list.
								group = new Newsgroup(link.Newsgroup);
							}
							return NntpUtil.GetNewsgroupIcon(group);
						} else {
							return Images.Newsgroup;
						}
					}
				default:
					return null;
			}
		}
	}
}
