/*
 * Returns a filegroup's comments cache-first; on a miss they are fetched over RPC, stored in
 * WebCache and returned.
 */
using System.Collections.Generic;
using NntpApp.nntp.zalrador;

namespace NntpApp.web
{
    public class WebRpcUtil
    {
        private WebRpcUtil() { }

        public static List<Comment> GetCommentsForFilegroup(long filegroupID)
        {
            List<Comment> comments = WebCache.Instance.GetFilegroupComments(filegroupID);
            // Only null counts as a miss; any non-null list, even an empty one, is returned
            // without contacting the server.
            if (comments != null) return comments;
            using (RpcClient client = new RpcClient(RpcClient.ServerType.EditAnonymous))
            {
                comments = client.GetComments(filegroupID);
            }
            WebCache.Instance.SetFilegroupComments(filegroupID, comments);
            return comments;
        }
    }
}
