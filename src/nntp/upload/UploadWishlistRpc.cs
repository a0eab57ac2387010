using System;
using System.Collections.Generic;
using System.Text;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.nntp.upload
{
	using Rpc=NntpApp.nntp.zalrador.RpcClient;
	
	/// <summary>
	/// Provides RPC calls for working with upload-wishlists
	/// </summary>
	public static class UploadWishlistRpc
	{
		/// <summary>
		/// Sends a new wishlist item to the zalrador-server
		/// </summary>
		public static void CreateUploadWishlist(Rpc rpc, string link, string comment, string email)
		{
			// Create packet
			rpc.Call("upload_wishlist");
			// These strings are read back in this order: link, comment, email.
			rpc.str.SendString(link);
			rpc.str.SendString(comment);
			rpc.str.SendString(email);
			
			// Check Answer
			rpc.CheckError();
		}
		
		/// <summary>
		/// Queries the upload-wishlists
		/// </summary>
		public static List<UploadWishlist> QueryUploadWishlist(Rpc rpc)
		{
			// Create packet
			rpc.Call("upload_wishlist_query");
			
			// Check Answer
			rpc.CheckError();
			
			// Enumerate the list
			List<UploadWishlist> list = new List<UploadWishlist>();
			// Every entry is preceded by a true flag, and a false flag ends the list. An empty
			// result is a single false.
			while( rpc.str.GetBool() )
			{
				list.Add( GetUploadWishlist(rpc) );
			}
			
			// return the list
			return list;
		}
		
		/// <summary>
		/// Deletes some wishlist-items
		/// </summary>
		public static void DeleteUploadWishlist(Rpc rpc, List<long> deleteIDs)
		{
			// Create packet
			rpc.Call("upload_wishlist_delete");
			// The count comes before the IDs. An empty list sends only a zero.
			rpc.str.SendInt(deleteIDs.Count);
			foreach(long id in deleteIDs) {
				rpc.str.SendLong(id);
			}
			
			// Check Answer
			rpc.CheckError();
		}
		
		private static UploadWishlist GetUploadWishlist(Rpc rpc)
		{
			// Object initializers run in the order written, so this order is the order of the
			// fields in the answer.
			return new UploadWishlist {
				ID = rpc.str.GetLong(),
				Link = rpc.str.GetString(),
				UserID = rpc.str.GetLong(),
				Date = rpc.str.GetDate(),
				Comment = rpc.str.GetString(),
				EMail = rpc.str.GetString()
			};
		}
	}
}
