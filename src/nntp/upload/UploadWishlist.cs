/*
 * Holds one wishlist entry: a link with its user ID, date, comment and e-mail.
 */
using System;

namespace NntpApp.nntp.upload
{
	public class UploadWishlist
	{
		public long     ID = 0;
		public string   Link;
		public long     UserID = 0;
		public DateTime Date;
		public string   Comment;
		public string   EMail;
		
		public UploadWishlist()
		{
		}
	}
}
